using System;
using Core.InGameModels;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Settings
{
    /// <summary>
    /// How one entity is created in battle: its code name, its level (1 unless set) and, at run
    /// time only, the player that owns it.
    /// </summary>
    [Serializable]
    public class EntitySettings
    {
        public string entityCodeName;

        public int level = 1;

        [NonSerialized]
        [JsonIgnore]
        [HideInInspector]
        public Player player;

        public EntitySettings()
        {
        }

        public EntitySettings(string codeName)
        {
            entityCodeName = codeName;
        }
    }
}
