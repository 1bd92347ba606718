using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Settings
{
    /// <summary>
    /// One entity placed on a player's base, as the defend settings store it: code name, ground
    /// position (world X and Z), yaw in degrees, whether a trap is armed, and its settings. Trans
    /// is the scene object it was read from, if any, and is not stored.
    /// </summary>
    [Serializable]
    public class EntityInstance
    {
        public EntityInstance()
        {
        }

        public EntityInstance(string codeName, Vector2 position2D, float rotation, bool isArmed, EntitySettings settings, Transform trans = null)
        {
            CodeName = codeName;
            Position2D = position2D;
            Rotation = rotation;
            IsArmed = isArmed;
            Settings = settings;
            Trans = trans;
        }

        public string CodeName { get; set; }

        public Vector2 Position2D { get; set; }

        public float Rotation { get; set; }

        public bool IsArmed { get; set; }

        public EntitySettings Settings { get; set; }

        [JsonIgnore]
        public Transform Trans { get; set; }

        /// <summary>
        /// Makes the instance stand for another entity (the same card at another rarity), keeping
        /// its place.
        /// </summary>
        public void UpdateInstance(string newCodeName)
        {
            CodeName = newCodeName;
            if (Settings != null)
            {
                Settings.entityCodeName = newCodeName;
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new Vector2Converter());
        }
    }
}
