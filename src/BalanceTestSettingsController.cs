/*
 * Runs a batch of automated attack-versus-defence battles from a BalanceTestSettings asset and
 * exports their statistics as semicolon-separated text. Init stores the settings and must be
 * called before Play. Play starts a coroutine that plays each fight pack's playCount battles in
 * sequence, creating one BalanceBattleLog per battle and making it CurrentBatleLog. While a battle
 * runs, static game events are routed into handlers that add damage, healing, skill uses and
 * entity power to that current log, so those handlers rely on CurrentBatleLog being set.
 * BattleLogsToCSVFormat builds a header from every entity and skill id seen in finished logs and
 * writes one row per log.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using Core;
using Core.Enums;
using Core.Factory;
using Core.InGameModels;
using Core.InGameModels.Skills;
using ZenleRix;
using UnityEngine;
using Core.Delegates;

public class BalanceTestSettingsController : MonoBehaviour
{
    /// <summary>
    /// Every log created during Play, in play order; the battle in progress is also in this list,
    /// but the CSV export skips it.
    /// </summary>
    public List<BalanceBattleLog> battleLogs = new List<BalanceBattleLog>();

    [SerializeField]
    public BalanceTestSettings BalanceTestSettings { get; private set; }

    [SerializeField]
    public BalanceFightSettings CurrentFight { get; private set; }

    [SerializeField]
    public BalanceBattleLog CurrentBatleLog { get; private set; }

    /// <summary>
    /// Header and rows use ';' as the separator. The dynamic entity and skill columns depend on
    /// which ids appear in any finished log, so the set of columns can change from one call to the
    /// next.
    /// </summary>
    public string BattleLogsToCSVFormat
    {
        get
        {
            var strBuilder = new StringBuilder();

            //Table head
            strBuilder.Append(
                "TestPack;FightPack;FightNr;AttackPack;Attacker;AttackerLvl;DefendPack;Defender;DefenderLvl;Winner;Date;GameTime;PathLength;" +
                                                        "RcvDmg(Def);RcvHeal(Def);StartPower(Def);UsedPower(Def);" +
                                                        "RcvDmg(Atk);RcvHeal(Atk);StartPower(Atk);UsedPower(Atk);");

            // Ids are gathered from all of both teams' dictionaries, duplicates included, then
            // deduplicated below, which keeps first-seen order for the columns.
            var entitiesIds = new List<string>();
            var skillsIds = new List<string>();

            //Get entites and skills strings
            foreach (var log in battleLogs)
            {
                // The battle still being filled by the event handlers is left out of both the
                // header and the rows.
                if (log == CurrentBatleLog)
                    continue;

                entitiesIds.AddRange(log.eastTeamData.dmgRcvPerEntity.Keys);
                entitiesIds.AddRange(log.eastTeamData.dmgDealPerEntity.Keys);
                entitiesIds.AddRange(log.eastTeamData.healRcvPerEntity.Keys);
                entitiesIds.AddRange(log.westTeamData.dmgRcvPerEntity.Keys);
                entitiesIds.AddRange(log.westTeamData.dmgDealPerEntity.Keys);
                entitiesIds.AddRange(log.westTeamData.healRcvPerEntity.Keys);
                entitiesIds.AddRange(log.westTeamData.countPerEntity.Keys);
                entitiesIds.AddRange(log.eastTeamData.countPerEntity.Keys);
                skillsIds.AddRange(log.eastTeamData.skillUses.Keys);
                skillsIds.AddRange(log.westTeamData.skillUses.Keys);
            }

            entitiesIds = entitiesIds.Distinct().ToList();
            skillsIds = skillsIds.Distinct().ToList();

            //Table entities head
            foreach (var skillId in skillsIds)
            {
                strBuilder.Append(skillId + "[uses];");
            }
            // Each entity id gets five columns, in the same order BattleLogToCSVFormat writes
            // them: count, damage dealt, damage received, healing received, power.
            foreach (var entityId in entitiesIds)
            {
                strBuilder.Append(entityId + "[count];");
                strBuilder.Append(entityId + "[dmgDeal];");
                strBuilder.Append(entityId + "[dmgRcv];");
                strBuilder.Append(entityId + "[healRcv];");
                strBuilder.Append(entityId + "[power];");
            }
            strBuilder.AppendLine();

            //Table body
            foreach (var log in battleLogs)
            {
                if (log == CurrentBatleLog)
                    continue;

                strBuilder.AppendLine(BattleLogToCSVFormat(log, entitiesIds, skillsIds));
            }
            return strBuilder.ToString();
        }
    }

    /// <summary>
    /// Sum of playCount over all fight packs, set at the start of Play.
    /// </summary>
    public int MaxFightsCount { get; private set; }
    /// <summary>
    /// Zero-based index of the battle across the whole run; it is -1 before the first battle
    /// starts.
    /// </summary>
    public int CurrentFightId { get; private set; }
    public float Progress { get; private set; }
    public float RealtimePlayStartTime { get; private set; }

    /// <summary>
    /// Real seconds since Play started. Once the run ends, lockedRealtimePlayTime holds a positive
    /// value and the time stops advancing; any value of 0 or below means the clock is live.
    /// </summary>
    public float RealtimePlayTime => lockedRealtimePlayTime > 0 ? lockedRealtimePlayTime : Time.realtimeSinceStartup - RealtimePlayStartTime;

    private bool breakBattle;
    private float lockedRealtimePlayTime = 0;

    public void Init(BalanceTestSettings balanceTestSettings)
    {
        BalanceTestSettings = balanceTestSettings;
        // Keeps this object, and the coroutine running on it, from being destroyed when a scene is
        // loaded.
        DontDestroyOnLoad(gameObject);
        battleLogs = new List<BalanceBattleLog>();
    }

    public void Play()
    {
        StartCoroutine(PlayCoroutine());
    }

    IEnumerator PlayCoroutine()
    {
        // Unlocks RealtimePlayTime for this run.
        lockedRealtimePlayTime = -1;
        CurrentFightId = -1;
        MaxFightsCount = 0;

        RealtimePlayStartTime = Time.realtimeSinceStartup;

        // Counting every battle first lets Progress be a fraction of the whole run. For example,
        // packs with playCount 3 and 2 give MaxFightsCount 5, so Progress takes 0, 0.2, 0.4, 0.6
        // and 0.8, and is set to 1 at the end.
        foreach (var fight in BalanceTestSettings.fights)
        {
            MaxFightsCount += fight.playCount;
        }

        foreach (var fight in BalanceTestSettings.fights)
        for (int fightId = 0; fightId < fight.playCount; fightId++)
        {
            // CurrentFightId keeps counting across packs, so fightNr numbers the battles 1 to
            // MaxFightsCount over the whole run rather than within each pack.
            CurrentFightId++;
            Progress = CurrentFightId / (float)MaxFightsCount;
            breakBattle = false;
            CurrentBatleLog = new BalanceBattleLog();
            CurrentBatleLog.testPackId = BalanceTestSettings.name;
            CurrentBatleLog.fightPackId = fight.name;
            CurrentBatleLog.fightNr = CurrentFightId + 1;
            CurrentBatleLog.attackPackId = fight.attackSettings.name;
            CurrentBatleLog.attackerId = fight.attackSettings.attackSettings.playerName;
            CurrentBatleLog.attackerLvl = fight.attackSettings.attackSettings.playerLevel;
            CurrentBatleLog.defencePackId = fight.defendSettings.name;
            CurrentBatleLog.defenderId = fight.defendSettings.defendSettings.playerName;
            CurrentBatleLog.defenderLvl = fight.defendSettings.defendSettings.userLevel;
            CurrentBatleLog.dateStr = TimeManager.CurrentTime.ToString("dd/MM HH:mm:ss");
            // The log is added and made current before the game starts, so the event handlers
            // write into it.
            battleLogs.Add(CurrentBatleLog);
            CurrentFight = fight;

           
                // Any game still running is closed before the next test game is set up.
                if (DestroyableSingleton<BuildManager>.instance)
                    DestroyableSingleton<BuildManager>.instance.Disable();

                if (!GameplayManager.instance.IsGameFinished)
                    GameplayManager.instance.FinishGame();

            PersistentSingleton<GameManager>.instance.SetupAttackTestGame(fight.attackSettings.attackSettings, fight.defendSettings.defendSettings);
            GameStateManager.GoToState(GameStateType.LoadingGameplay);

            // Gives the loading state two scaled seconds before InitEvents queries the entity
            // factory and the path.
            yield return new WaitForSeconds(2);

            InitEvents();
            CurrentBatleLog.pathLength = MainInGamePath.instance.PathDistance;

            // Time.time is scaled, so playTime is game time: at timeScale 5, 60 game seconds pass
            // in about 12 real seconds.
            var startTime = Time.time;
            // The battle ends when the state leaves these three gameplay states or when OnWinGame
            // sets breakBattle, whichever comes first.
            while ((GameStateManager.Current.Type == GameStateType.LoadingGameplay ||
                    GameStateManager.Current.Type == GameStateType.PlayingGameplay ||
                    GameStateManager.Current.Type == GameStateType.FinishingGameplay)
                && !breakBattle)
            {
                UpdateWhileGameplay();
                yield return null;
            }
            var endTime = Time.time;
            CurrentBatleLog.playTime = endTime - startTime;

            // Start deck power is computed only after the battle, because CalcDeckPower takes the
            // measured play time.
            CurrentBatleLog.eastTeamData.startDeckPower = fight.attackSettings.attackSettings.CalcDeckPower(CurrentBatleLog.playTime);
            CurrentBatleLog.westTeamData.startDeckPower = fight.defendSettings.defendSettings.CalcDeckPower(CurrentBatleLog.playTime);
            // Handlers are removed before the next battle replaces CurrentBatleLog.
            ClearEvents();

            yield return null;
            // Restores normal speed after one frame, so the next battle's setup and two-second
            // wait run at scale 1.
            Time.timeScale = 1;
        }
        // Clearing the current log lets the CSV export include the last battle.
        CurrentBatleLog = null;
        // Freezes the total run time; RealtimePlayTime returns this value from now on.
        lockedRealtimePlayTime = RealtimePlayTime;
        Progress = 1;
    }

    /// <summary>
    /// Each handler is removed before it is added, so it is never subscribed twice, even if an
    /// earlier battle did not reach ClearEvents.
    /// </summary>
    private void InitEvents()
    {
        GameplayManager.instance.onFinishGame -= OnWinGame;
        GameplayManager.instance.onFinishGame += OnWinGame;

        Entity.onAnyEntityHandleHit -= OnEntityHit;
        Entity.onAnyEntityHandleHit += OnEntityHit;

        Entity.onAnyEntityHandleHeal -= OnEntityHeal;
        Entity.onAnyEntityHandleHeal += OnEntityHeal;

        Skill.onAnySkillActivate -= OnSkillUse;
        Skill.onAnySkillActivate += OnSkillUse;

        // Entities already present when the battle starts are counted here; entities created later
        // arrive through onEntityInited.
        foreach (var entity in EntityFactory.Instance.GetEntitiesOfTeam(Team.East))
        {
            AddEntityPowerToBattleLog(entity);
        }

        foreach (var entity in EntityFactory.Instance.GetEntitiesOfTeam(Team.West))
        {
            AddEntityPowerToBattleLog(entity);
        }

        EntityFactory.Instance.onEntityInited -= AddEntityPowerToBattleLog;
        EntityFactory.Instance.onEntityInited += AddEntityPowerToBattleLog;
    }

    private void ClearEvents()
    {
        GameplayManager.instance.onFinishGame -= OnWinGame;
        Entity.onAnyEntityHandleHit -= OnEntityHit;
        Entity.onAnyEntityHandleHeal -= OnEntityHeal;
        Skill.onAnySkillActivate -= OnSkillUse;
        EntityFactory.Instance.onEntityInited -= AddEntityPowerToBattleLog;
    }

    private void OnEntityHit(SkillOwner attacker, Entity victim, Assets.Scripts.InGameModels.DamageInstance[] dmg, float totalDmg, Skill skill, Core.InGameControllers.HitAttribute attribute)
    {
        // Hits on entities with no team are ignored; any team other than East is recorded in the
        // west data.
        if (victim.Team == Team.None)
            return;

        var team = victim.Team == Team.East ? CurrentBatleLog.eastTeamData : CurrentBatleLog.westTeamData;
        team.summaryRcvDmg += totalDmg;

        float value = 0;
        var entityId = CalcEntityId(victim);
        team.dmgRcvPerEntity.TryGetValue(entityId, out value);
        team.dmgRcvPerEntity[entityId] = value + totalDmg;
        // Damage dealt is credited only when the attacker is an Entity, using the attacker's own
        // team and id. Other kinds of owner add only to the victim's side.
        if (attacker.OwnerType == SkillOwnerType.Entity)
        {
            team = attacker.Team == Team.East ? CurrentBatleLog.eastTeamData : CurrentBatleLog.westTeamData;
            entityId = CalcEntityId(attacker as Entity);
            team.dmgDealPerEntity.TryGetValue(entityId, out value);
            team.dmgDealPerEntity[entityId] = value + totalDmg;
        }
    }

    private void OnEntityHeal(SkillOwner supporter, Entity victim, float heal, Skill skill)
    {
        if (victim.Team == Team.None)
            return;

        var team = victim.Team == Team.East ? CurrentBatleLog.eastTeamData : CurrentBatleLog.westTeamData;
        team.summaryRcvHeal += heal;
        float value = 0;
        var entityId = CalcEntityId(victim);
        team.healRcvPerEntity.TryGetValue(entityId, out value);
        team.healRcvPerEntity[entityId] = value + heal;
    }

    /// <summary>
    /// The id combines code name, level and a side suffix: a level 3 East entity with CodeName
    /// Knight gives Knight(lv3)A, and any team other than East gets D.
    /// </summary>
    private string CalcEntityId(Entity entity) => entity.CodeName + "(lv" + entity.Level + ")" + (entity.Team == Team.East ? "A" : "D");

    private void OnSkillUse(Skill skill)
    {
        // Skills of owners with no team, and skills in the Orbital or None category, are not
        // counted.
        if (skill.Owner.Team == Team.None 
            || skill.Category == SkillCategory.Orbital 
            || skill.Category == SkillCategory.None)
            return;

        var team = skill.Owner.Team == Team.East ? CurrentBatleLog.eastTeamData : CurrentBatleLog.westTeamData;

        int value = 0;
        // Skill ids carry no side suffix, so the same skill at the same level on both teams shares
        // one id.
        var skillId = skill.SkillCodeName + "(lv" + skill.Level + ")";
        team.skillUses.TryGetValue(skillId, out value);
        team.skillUses[skillId] = value + 1;
    }

    private void OnWinGame(float destructionProgress)
    {
        // Destruction progress above 0.9 counts as an attacker win: 0.95 gives the attacker's
        // team, while exactly 0.9 gives the defender's team.
        CurrentBatleLog.winnerTeam = destructionProgress > 0.9f ? GameplayManager.instance.PlayerAttacker.Team : GameplayManager.instance.PlayerDefender.Team;
        // Stops the play loop at its next check, even if the game is still in a gameplay state.
        breakBattle = true;
    }

    private void UpdateWhileGameplay()
    {
        // Reapplied every frame, so the configured speed stays in force for the whole battle.
        Time.timeScale = BalanceTestSettings.timeScale;
    }

    private void AddEntityPowerToBattleLog(Entity entity)
    {
        // Dead, inactive or uninitialised entities add no count and no power.
        if (entity.Team == Team.None
            || entity.State == EntityState.Dead
            || !entity.gameObject.activeInHierarchy
            || !entity.Initialized)
            return;

        var team = entity.Team == Team.East ? CurrentBatleLog.eastTeamData : CurrentBatleLog.westTeamData;
        var entityId = CalcEntityId(entity);
        // Power is floored for the per-entity column but added unfloored to finalDeckPower, which
        // is written to the UsedPower columns. powerPerEntity is overwritten while countPerEntity
        // is incremented, so two entities with the same id give a count of 2 and the power of one.
        var entityPower = entity.InitData.CalculateEntityPower(entity.Level, 60f);
        team.powerPerEntity[entityId] = Mathf.FloorToInt(entityPower);
        int value = 0;
        team.countPerEntity.TryGetValue(entityId, out value);
        team.countPerEntity[entityId] = value + 1;
        team.finalDeckPower += entityPower;
    }

    private string BattleLogToCSVFormat(BalanceBattleLog log, List<string> entitiesIds, List<string> skillsIds)
    {
        var strBuilder = new StringBuilder();

        //General injo
        strBuilder.Append(log.testPackId + ";");
        strBuilder.Append(log.fightPackId + ";");
        strBuilder.Append(log.fightNr + ";");
        strBuilder.Append(log.attackPackId + ";");
        strBuilder.Append(log.attackerId + ";");
        strBuilder.Append(log.attackerLvl + ";");
        strBuilder.Append(log.defencePackId + ";");
        strBuilder.Append(log.defenderId + ";");
        strBuilder.Append(log.defenderLvl + ";");
        // Only Team.East is written as Attacker; every other value is written as Defender.
        strBuilder.Append((log.winnerTeam == Team.East ? "Attacker" : "Defender") + ";");
        strBuilder.Append(log.dateStr + ";");
        // This is scaled game time, measured with Time.time.
        strBuilder.Append(log.playTime + ";");
        strBuilder.Append(log.pathLength + ";");

        //Summary defence team counts
        strBuilder.Append(log.westTeamData.summaryRcvDmg + ";");
        strBuilder.Append(log.westTeamData.summaryRcvHeal + ";");
        // The long cast truncates deck powers to whole numbers.
        strBuilder.Append((long)log.westTeamData.startDeckPower + ";");
        strBuilder.Append((long)log.westTeamData.finalDeckPower + ";");

        //Summary attack team counts
        strBuilder.Append(log.eastTeamData.summaryRcvDmg + ";");
        strBuilder.Append(log.eastTeamData.summaryRcvHeal + ";");
        strBuilder.Append((long)log.eastTeamData.startDeckPower + ";");
        strBuilder.Append((long)log.eastTeamData.finalDeckPower + ";");

        //Skills counts
        foreach (var skillId in skillsIds)
        {
            int uses = 0;
            // East is looked up first, so if both teams have the same skill id, only the east
            // count is written. When the id is missing, TryGetValue leaves 0, so 0 is written.
            if (!log.eastTeamData.skillUses.TryGetValue(skillId, out uses))
                log.westTeamData.skillUses.TryGetValue(skillId, out uses);
            strBuilder.Append(uses + ";");
        }

        //Entities counts
        foreach (var entityId in entitiesIds)
        {
            // Each entity id normally lives in one team's dictionaries, because CalcEntityId adds
            // a side suffix, so the east-then-west lookup finds it. Absent values are written as
            // 0.
            int count = 0;
            if (!log.eastTeamData.countPerEntity.TryGetValue(entityId, out count))
                log.westTeamData.countPerEntity.TryGetValue(entityId, out count);
            strBuilder.Append(count + ";");

            float value = 0;
            if (!log.eastTeamData.dmgDealPerEntity.TryGetValue(entityId, out value))
                log.westTeamData.dmgDealPerEntity.TryGetValue(entityId, out value);
            strBuilder.Append(value + ";");

            if (!log.eastTeamData.dmgRcvPerEntity.TryGetValue(entityId, out value))
                log.westTeamData.dmgRcvPerEntity.TryGetValue(entityId, out value);
            strBuilder.Append(value + ";");

            if (!log.eastTeamData.healRcvPerEntity.TryGetValue(entityId, out value))
                log.westTeamData.healRcvPerEntity.TryGetValue(entityId, out value);
            strBuilder.Append(value + ";");

            // count is reused here to receive the floored power from powerPerEntity.
            if (!log.eastTeamData.powerPerEntity.TryGetValue(entityId, out count))
                log.westTeamData.powerPerEntity.TryGetValue(entityId, out count);
            strBuilder.Append(count + ";");
        }

        return strBuilder.ToString();
    }
}
