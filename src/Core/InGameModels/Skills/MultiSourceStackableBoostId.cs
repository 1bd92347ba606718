/*
 * Integer ids for boosts that can stack from several sources, computed once from string hashes
 * when the class is first used.
 */
namespace Core.InGameModels.Skills
{
    public static class MultiSourceStackableBoostId
    {
        public static readonly int Burn = "Burn".GetHashCode();
        public static readonly int Poison = "Poison".GetHashCode();

        public static readonly int HeroPassiveBonusAS = "HeroPassiveBonusAS".GetHashCode();
        public static readonly int HeroPassiveBonusDmg = "HeroPassiveBonusDmg".GetHashCode();
        public static readonly int HeroPassiveBonusRange = "HeroPassiveBonusRange".GetHashCode();
        public static readonly int HeroPassiveBonusHP = "HeroPassiveBonusHP".GetHashCode();
    }
}
