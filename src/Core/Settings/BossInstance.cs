using System;
using UnityEngine;

namespace Core.Settings
{
    /// <summary>
    /// The boss that guards a campaign base, with the settings it is created with (its level).
    /// </summary>
    [Serializable]
    public class BossInstance
    {
        public BossInstance(string codeName, EntitySettings settings, Transform trans)
        {
            CodeName = codeName;
            Settings = settings;
            Trans = trans;
        }

        public string CodeName { get; private set; }

        public EntitySettings Settings { get; private set; }

        public Transform Trans { get; private set; }
    }
}
