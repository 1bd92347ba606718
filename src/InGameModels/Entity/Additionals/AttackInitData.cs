/*
 * Serializable settings for one attack type: which entity categories trigger it, a weight, and
 * lists of attack, attack speed and range values.
 */
using Core.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace InGameModels.Entity.Additionals
{
    [Serializable]
    public class AttackInitData
    {
        /// <summary>
        /// Name is hidden in the inspector and left out of JSON, and the constructor fills it from
        /// the attack type.
        /// </summary>
        [HideInInspector]
        [JsonIgnore]
        public string Name;
        public AttackType type;
        [BitMask(typeof(EntityCategory), true, false)]
        public EntityCategory triggerCategories;
        public int weight;
        public List<float> attack;
        public List<float> attackSpeed;
        public List<float> range;

        public AttackInitData(AttackType attackType)
        {
            Name = attackType.ToString();
            type = attackType;
            // By default an attack is triggered by all categories, has weight 1 and starts with
            // empty value lists.
            triggerCategories = EntityCategory.All;
            weight = 1;
            attack = new List<float>();
            attackSpeed = new List<float>();
            range = new List<float>();
        }
    }
}
