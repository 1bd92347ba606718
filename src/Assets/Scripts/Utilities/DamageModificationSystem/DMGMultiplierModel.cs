/*
 * Holds damage multipliers in static lookup tables and answers queries about how much an
 * attacker's damage is scaled. Callers first run Initialize, then register definitions through the
 * Add methods, then query FractionDmgMultiplier, CategoryDmgMultiplier and HeroDmgMultiplier. The
 * three serializable classes carry per-target multipliers into the registration methods. Every
 * query returns 1 when nothing applies, so callers can multiply the results together without
 * special cases. All state is static and shared by every caller until Initialize clears it.
 */
using Core.Enums;
using Core.InGameModels;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utilities.DamageModificationSystem
{
    using Newtonsoft.Json;
    using System;
    /// <summary>
    /// One multiplier that applies when the target has the given category; Name is only a display
    /// label built in the constructor.
    /// </summary>
    [Serializable]
    public class EntityToCategoryDmgMultiplier
    {
        [JsonIgnore]
        [HideInInspector]
        public string Name;
        [HideInInspector]
        public EntityCategory targetCategory;
        public float multiplier;

        /// <summary>
        /// The label reads, for example, "when attacking " followed by the category's ToString
        /// text.
        /// </summary>
        public EntityToCategoryDmgMultiplier(EntityCategory c, float b) {
            Name = "when attacking " + c;
            this.targetCategory = c;
            this.multiplier = b;
        }
    }
    /// <summary>
    /// One multiplier for an exact target, matched by package name.
    /// </summary>
    [Serializable]
    public class EntityToEntityDmgMultiplier
    {
        [JsonIgnore]
        [HideInInspector]
        public string Name;
        [HideInInspector]
        public string targetPackageName;
        public float multiplier;

        public EntityToEntityDmgMultiplier(string t, float m) {
            Name = "when attacking " + t;
            this.targetPackageName = t;
            this.multiplier = m;
        }
    }
    /// <summary>
    /// One multiplier from the registering fraction toward a target fraction; unlike the other two
    /// classes, its Name is not excluded from JSON.
    /// </summary>
    [Serializable]
    public class FractionToFractionDmgMultiplier
    {
        [HideInInspector]
        public string Name;
        [HideInInspector]
        public EntityFraction target;
        public float multiplier;

        public FractionToFractionDmgMultiplier(EntityFraction f, float b) {
            Name = "to " + f;
            this.target = f;
            this.multiplier = b;
        }
    }
    public static class DamageModificationSystem
    {
        /// <summary>
        /// Keyed by hero package name; the value applies only to units of the hero's own fraction.
        /// </summary>
        private static Dictionary<string, float> heroDmgMultipliers = new Dictionary<string, float>();
        /// <summary>
        /// Source fraction to target fraction to multiplier; null until Initialize runs, so lookups
        /// before that throw.
        /// </summary>
        private static Dictionary<EntityFraction, Dictionary<EntityFraction, float>> fractionCounterDmgMultipliers;
        private static Dictionary<string, Dictionary<string, float>> entityToEntityDmgMultipliers;
        private static Dictionary<string, List<EntityToCategoryDmgMultiplier>> entityToCategoryDmgMultipliers;

        /// <summary>
        /// Replaces every table, discarding all registered definitions, and must run before any
        /// query or Add call except the hero ones.
        /// </summary>
        public static void Initialize() {
            heroDmgMultipliers = new Dictionary<string, float>();
            fractionCounterDmgMultipliers = new Dictionary<EntityFraction, Dictionary<EntityFraction, float>>();
            entityToEntityDmgMultipliers = new Dictionary<string, Dictionary<string, float>>();
            entityToCategoryDmgMultipliers = new Dictionary<string, List<EntityToCategoryDmgMultiplier>>();
        }
        public static float FractionDmgMultiplier(Attacker attacker, Entity target) {
           

            // A missing target means no modifier.
            if (target == null) {
                return 1;
            }
            EntityFraction factionSource = attacker.InitData.fraction;
            EntityFraction factionTarget = target.InitData.fraction;
            // A missing source entry or target entry falls through to the neutral 1.
            if (fractionCounterDmgMultipliers.TryGetValue(factionSource, out Dictionary<EntityFraction, float> mulitpliers)) {
                float m = 0;
                if (mulitpliers.TryGetValue(factionTarget, out m)) {
                    return m;
                }
            }
            return 1;
        }

        /// <summary>
        /// Exact-target multipliers take priority; category multipliers are consulted only when no
        /// exact entry exists for this pair.
        /// </summary>
        public static float CategoryDmgMultiplier(Attacker attacker, Entity target) {
            
            if (target == null) {
                return 1;
            }

            if (entityToEntityDmgMultipliers.TryGetValue(attacker.PackageName, out Dictionary<string, float> entityDmgMultiplier)){
                //if the attacker has a preference for the specific target
                float m = 0;
                if (entityDmgMultiplier.TryGetValue(target.PackageName, out m)) {
                    return m;
                }
            }

            if (entityToCategoryDmgMultipliers.TryGetValue(attacker.PackageName, out List<EntityToCategoryDmgMultiplier> entitySpecificDMGMultipliers )) {
                //if the attacker has a preference for a specific category
                bool correctCategoryFound = false;
                // The start value is below any realistic multiplier, so the first matching
                // category always replaces it.
                float multiplier = -10000;
                for (int i = 0, count = entitySpecificDMGMultipliers.Count; i < count; i++) {
                    EntityToCategoryDmgMultiplier d = entitySpecificDMGMultipliers[i];
                    // When several categories match, the largest wins; with matches of 1.5 and 0.8
                    // the result is 1.5.
                    if (EntityCategoryHelper.Intersects(d.targetCategory, target.EntityCategories)) {
                        correctCategoryFound = true;
                        if (d.multiplier > multiplier) {
                            multiplier = d.multiplier;
                        }
                    }
                }
                // The flag separates no match, which gives 1, from a real match.
                if (correctCategoryFound) {
                    return multiplier;
                }
            }
            
           
            return 1;
        }

      

        /// <summary>
        /// Assumes attacker.Player is set; the bonus needs a hero whose fraction equals the
        /// attacker's and a registered entry for that hero.
        /// </summary>
        public static float HeroDmgMultiplier(Attacker attacker) {
            Hero hero = attacker.Player.Hero;
            if (hero != null) {
                if (hero.InitData.fraction == attacker.InitData.fraction) {
                    float multiplier = 0;
                    if (heroDmgMultipliers.TryGetValue(hero.PackageName, out multiplier)) {
                        return multiplier;
                    }
                }
            }

            return 1;
        }
        /// <summary>
        /// A later call for the same hero overwrites the earlier value.
        /// </summary>
        public static void AddHeroFractionDmgMultiplierDefinition(string heroPackageName, float fractionArmyBonus) {
            heroDmgMultipliers[heroPackageName] = fractionArmyBonus;
        }
        /// <summary>
        /// Only the first definition per package is kept: later calls with entries for a package
        /// already present are ignored for that table.
        /// </summary>
        public static void AddCategoryDmgMultiplierDefinition(string packageName, List<EntityToEntityDmgMultiplier> eToE, List<EntityToCategoryDmgMultiplier> eToC) {
            if(eToE.Count > 0) {
                Dictionary<string, float> multipliers = null;
                if (!entityToEntityDmgMultipliers.TryGetValue(packageName, out multipliers)) {
                    multipliers = new Dictionary<string, float>();
                    foreach(EntityToEntityDmgMultiplier dm in eToE) {
                        multipliers[dm.targetPackageName] = dm.multiplier;
                    }
                    entityToEntityDmgMultipliers[packageName] = multipliers;
                }
            }
            if(eToC.Count > 0) {
                // The given list is placed in the table itself, not rebuilt into a new one.
                if (!entityToCategoryDmgMultipliers.ContainsKey(packageName)) {
                    entityToCategoryDmgMultipliers[packageName] = eToC;
                }
            }
            
        }

        /// <summary>
        /// Replaces any earlier table for this source fraction.
        /// </summary>
        public static void AddFractionCounterDmgMultiplierDefinition(EntityFraction fSource, List<FractionToFractionDmgMultiplier> fDmgMultipliers) {
            
            Dictionary<EntityFraction, float> multipliers;
            multipliers = new Dictionary<EntityFraction, float>();
            // The table is registered before filling, so if Add throws on a duplicate target, the
            // entries added so far stay registered.
            fractionCounterDmgMultipliers[fSource] = multipliers;
            foreach (FractionToFractionDmgMultiplier fDmgMult in fDmgMultipliers) {
                multipliers.Add(fDmgMult.target,fDmgMult.multiplier);
            }
            
           
        }
      
    }
}
