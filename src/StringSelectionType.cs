/*
 * A bit-flag selection of code-name kinds that can be combined with OR; for example, HeroCodeName
 * | BuildingCodeName = 1 + 128 = 129.
 */
using System;

[Flags]
public enum StringSelectionType
{
    HeroCodeName = 1,
    MoverCodeName = 2,
    SkillCodeName = 4,
    SpellSkillCodeName = 8,
    SummonSkillCodeName = 16,
    UsabeSkillCodeName = 32,
    SimpleSkillCodeName = 64,
    BuildingCodeName = 128,
    DragonCodeName = 256,
    BossCodeName = 512
}
