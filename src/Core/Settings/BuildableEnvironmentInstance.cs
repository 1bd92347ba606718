using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Settings
{
    /// <summary>
    /// A growable or decoration placed on a player's base: code name, ground position (world X and
    /// Z) and yaw in degrees. Trans is the scene object it was read from, if any, and is not
    /// stored.
    /// </summary>
    [Serializable]
    public class BuildableEnvironmentInstance
    {
        public BuildableEnvironmentInstance()
        {
        }

        public BuildableEnvironmentInstance(string codeName, Vector2 position2D, float rotation, Transform trans = null)
        {
            CodeName = codeName;
            Position2D = position2D;
            Rotation = rotation;
            Trans = trans;
        }

        public string CodeName { get; set; }

        public Vector2 Position2D { get; set; }

        public float Rotation { get; set; }

        [JsonIgnore]
        public Transform Trans { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, new Vector2Converter());
        }
    }
}
