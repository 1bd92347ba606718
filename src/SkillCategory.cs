/// <summary>
/// Category of a skill (SkillInitData.category). None marks buff skills that have no prefab and are
/// never created; Simple skills are never chosen by the AI; Summon skills spawn entities; Casted
/// ones are spells; PlayerStarSkill skills keep their own cooldown.
/// </summary>
public enum SkillCategory
{
	None,
	Simple,
	Attack,
	Summon,
	Casted,
	Special,
	PlayerStarSkill,
	Orbital,
	OffensiveSkill,
	Undefined
}
