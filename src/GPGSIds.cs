/// <summary>
/// Holds twelve string constants, one achievement identifier per achievement. Callers pass these
/// names instead of literal strings, so changing an identifier means editing only its constant
/// here. Each value is a compile-time const, so assemblies built against this class embed the
/// string itself and must be rebuilt after it changes.
/// </summary>
public static class GPGSIds {

    public const string achievement_donnor = "<ACHIEVEMENT_ID_DONNOR>";
    public const string achievement_arena_explorer = "<ACHIEVEMENT_ID_ARENA_EXPLORER>";
    public const string achievement_evolutionist = "<ACHIEVEMENT_ID_EVOLUTIONIST>";
    public const string achievement_factions_master = "<ACHIEVEMENT_ID_FACTIONS_MASTER>";
    public const string achievement_thief = "<ACHIEVEMENT_ID_THIEF>";
    public const string achievement_shoot_for_the_stars = "<ACHIEVEMENT_ID_SHOOT_FOR_THE_STARS>";
    public const string achievement_beat_the_boss = "<ACHIEVEMENT_ID_BEAT_THE_BOSS>";
    public const string achievement_collector = "<ACHIEVEMENT_ID_COLLECTOR>";
    public const string achievement_base_defense = "<ACHIEVEMENT_ID_BASE_DEFENSE>";
    public const string achievement_battle_proven = "<ACHIEVEMENT_ID_BATTLE_PROVEN>";
    public const string achievement_guardian_master = "<ACHIEVEMENT_ID_GUARDIAN_MASTER>";
    public const string achievement_login = "<ACHIEVEMENT_ID_LOGIN>";
}
