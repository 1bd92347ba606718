/*
 * Drives a bot-controlled hero on the attacking side: it picks a waypoint on the main path to walk
 * toward, and it periodically decides whether to cast a spell or summon units. Initialize chooses
 * the starting waypoint and starts a coroutine that builds the two DecisionMaker objects once the
 * player's spell cards exist. On each UpdateAction, EvaluateSituation rescores the cast and summon
 * decisions and rescales three cooldown intervals from battle time, destruction, health, mana and
 * a comparison of forces. The reaction gate then runs TryCast or TrySummon, whose callbacks rotate
 * the used skill to the back and stamp the cooldown time.
 */
using Assets.Scripts.AI;
using Assets.Scripts.AI.AiAnalytic;
using Core;
using Core.Enums;
using Core.Factory;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using QTree;
using React;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class HeroAIController : MoverAIController
{
    public bool autoAimOn = false;

    /// <summary>
    /// Base intervals in seconds, compared against Time.time; EvaluateSituation copies them into
    /// the live fields on every call and then scales them.
    /// </summary>
    private const float baseReactionTimeInterval = 6;
    private const float baseSummonTimeInterval = 4;
    private const float baseCastTimeInterval = 4;

    private float defaultFingerArea = 4;
    private float autoAimArea = 12;

    /// <summary>
    /// An own-unit count below minUnitAmount pushes both decisions toward acting.
    /// </summary>
    private const int minUnitAmount = 5;
    private const int maxUnitAmount = 20;
    /// <summary>
    /// Squared distance, so a waypoint counts as reached within 5 units.
    /// </summary>
    private static readonly float waypointPositionSqrTolerance = 25;

    /// <summary>
    /// Index into the MainInGamePath waypoints. It moves by waypointIndexIncreDir and can step one
    /// past either end, which AttackerDefaultMove turns into a boss target.
    /// </summary>
    private int currentWayPointIdex;
    private Hero hero;
    private Entity boss;

    /// <summary>
    /// Live intervals recomputed by EvaluateSituation. reactionTimeInterval gates the whole
    /// decision pass; the other two gate each action on its own.
    /// </summary>
    private float reactionTimeInterval;
    private float castTimeInterval;
    private float summonTimeInterval;

    private DecisionMaker shouldCast;
    private DecisionMaker shouldSummon;

    private List<DecisionMaker> decisions;

    /// <summary>
    /// Time.time stamps of the last reaction pass, the last successful cast and the last successful
    /// summon.
    /// </summary>
    private float lastReactionTime;
    private float lastCastTime;
    private float lastSummonTime;

    /// <summary>
    /// Snapshots from the last EvaluateSituation, reused by TryCast and TrySummon in the same pass.
    /// </summary>
    private List<Entity> myMoversInCurrentCheck;
    private List<Entity> enemyEntitiesInCurrentCheck;
    private List<Entity> enemyAttackersInCurrentChek;

    /// <summary>
    /// Scores one possible action. Consider overwrites the yes/no flag and adds or subtracts the
    /// weight according to that flag; ConsiderAuto adds a signed weight and derives the flag from
    /// the running total. Example: after Reset, Consider(true, 6) gives 6/true, ConsiderAuto(-1)
    /// gives 5/true, and a later Consider(false, 1) gives 4/false, so the action is off despite a
    /// positive total.
    /// </summary>
    [System.Serializable]
    private class DecisionMaker
    {
        public readonly Action action;
        private bool shouldDoFinalDecision;

        public DecisionMaker(Action d)
        {
            action = d;
        }

        public enum Action
        {
            Cast,
            Summon
        }

        public int ShouldDoValue { get; private set; }

        /// <summary>
        /// True only when the flag is set and the total is non-negative. Used by the Where filter
        /// in UpdateAction and by the if tests at the end of EvaluateSituation.
        /// </summary>
        public static implicit operator bool(DecisionMaker b)
        {
            return b.shouldDoFinalDecision && b.ShouldDoValue >= 0;
        }

        public void Reset()
        {
            shouldDoFinalDecision = false;
            ShouldDoValue = 0;
        }

        /// <summary>
        /// With the default change of 0 only the flag moves, so a plain Consider(true) switches an
        /// action on without adding weight.
        /// </summary>
        public void Consider(bool temporaryDecision, int shouldDoValuechange = 0)
        {
            shouldDoFinalDecision = temporaryDecision;
            ShouldDoValue += temporaryDecision ? shouldDoValuechange : -shouldDoValuechange;
        }

        /// <summary>
        /// Example: from a total of 0, ConsiderAuto(-1) gives -1 and flag false; a following
        /// ConsiderAuto(2) gives 1 and flag true.
        /// </summary>
        public void ConsiderAuto(int shouldDoValuechange)
        {
            ShouldDoValue += shouldDoValuechange;
            shouldDoFinalDecision = ShouldDoValue > 0;
        }
    }

    #region Initialization

    /// <summary>
    /// +1 for West heroes and -1 for East, matching the order in which the waypoints are walked.
    /// </summary>
    private int waypointIndexIncreDir = 1;
    public override void Initialize(EntityController controller)
    {
        base.Initialize(controller);

        hero = (Hero)controller.Entity;

        // Starts at the team's own end of the path and walks inward to the first waypoint lying
        // ahead of the hero on x, stopping at the far end if none does. Example: waypoint x values
        // 0, 10, 20, 30 and a West hero at x 12 end on index 2.
        currentWayPointIdex = hero.Team == Team.West ? 0 : MainInGamePath.instance.waypoints.Length - 1;
        waypointIndexIncreDir = hero.Team == Team.West ? 1 : -1;

        int waypointImmediatlyAbove = hero.Team == Team.West ? MainInGamePath.instance.waypoints.Length - 1 : 0;
        while (currentWayPointIdex != waypointImmediatlyAbove)
        {
            if (hero.Team == Team.East)
            {
                if (MainInGamePath.instance.waypoints[currentWayPointIdex].x < hero.Position.x)
                {
                    break;
                }
            }
            else
            {
                if (MainInGamePath.instance.waypoints[currentWayPointIdex].x > hero.Position.x)
                {
                    break;
                }

            }
            currentWayPointIdex += waypointIndexIncreDir;
        }

        // Far in the past, so the first reaction check and the first summon cooldown check pass at
        // once.
        lastReactionTime = -1000;
        lastSummonTime = -1000;

        // The decision objects are created by this coroutine, not here, so EvaluateSituation
        // depends on it having finished.
        StartCoroutine(WaitForPlayerInitialize());

        // If the enemy player is not a defender, boss stays null and AttackerDefaultMove keeps the
        // hero in place.
        PlayerDefender enemyDefender = Player.EnemyPlayer as PlayerDefender;
        if (enemyDefender == null)
        {
            Debug.LogError("[HeroAIController] EnemyPlayer is not a player defender");
            return;
        }
        boss = enemyDefender.Boss;
    }

    /// <summary>
    /// Set only by WaitForPlayerInitialize, and only for an attacking player.
    /// </summary>
    private bool aiInitialized = false;

    #endregion

    #region Move

    /// <summary>
    /// Chooses where the hero walks when it has no target: the current waypoint or the enemy boss.
    /// The index advances at most once per call, when the waypoint lies more than 70 degrees off
    /// the move direction (dot below about 0.342), is within 5 units, or has no NavMesh point
    /// within 2 units. mover and hero are the same entity, both cast from controller.Entity.
    /// Example with move x +1 and boss at x 100: a waypoint at x 40 gives (40 − 100) × 1 &lt; 0 and
    /// is returned, while one at x 120 yields the boss position.
    /// </summary>
    public override Vector3 AttackerDefaultMove()
    {
        if (boss == null)
        {
            Debug.LogError("[HeroAIController] Missing boss");
            return hero.Position;
        }

        Vector3[] waypoints = MainInGamePath.instance.waypoints;
        // An index already outside the path makes the hero hold its position.
        if (currentWayPointIdex < 0 || currentWayPointIdex >= waypoints.Length)
        {
            return hero.Position;
        }

        Vector3 diff = waypoints[currentWayPointIdex] - mover.Position;
        NavMeshHit hit;

        //Swtich to next point if hero is conflicting with its movement direction & the to be targeted waypoint 
        if (Vector3.Dot(diff.normalized, hero.DefaultMoveDirection) < Mathf.Cos(70 * Mathf.Deg2Rad))
        {
            currentWayPointIdex += waypointIndexIncreDir;
        }

        //Or if we are close enough to the waypoints
        else if (diff.sqrMagnitude < waypointPositionSqrTolerance)
        {
            currentWayPointIdex += waypointIndexIncreDir;
        }

        //If the next waypoints cannot be reach (out of map) there's no enemies that can be attacked we switch to the next point as well. this is so that hero will give up
        //chasing enemies but instead looking for waypoint ahead
        else if (!NavMesh.SamplePosition(waypoints[currentWayPointIdex], out hit, 2f, NavMesh.AllAreas))
        {
            currentWayPointIdex += waypointIndexIncreDir;
        }

        // Having just stepped off the end of the path, the hero targets the boss.
        if (currentWayPointIdex >= waypoints.Length || currentWayPointIdex < 0)
        {
            return boss.Position;
        }

        //As long as there are targets that are in between our path we change the target to attack instead of attacking the boss.
        //The sign of the result should be negative if that's the case, since if the hero overpass the boss, its x position will 
        //more than the boss, thus the sign must be negative (+ * - = -)
        return (waypoints[currentWayPointIdex].x - boss.Position.x) * hero.DefaultMoveDirection.x < 0
            ? waypoints[currentWayPointIdex]
            : boss.Position;
    }

    /// <summary>
    /// Action for the React behaviour tree. It re-evaluates the situation on every call but runs
    /// the decision pass only once more than reactionTimeInterval seconds have passed since the
    /// last one.
    /// </summary>
    public IEnumerator<NodeResult> UpdateAction()
    {
        if (!aiInitialized)
        {
            yield return NodeResult.Success;
        }

        if (!hero.IsControledByBot)
        {
            yield return NodeResult.Success;
        }

        if (!hero.PostInitialized)
        {
            yield return NodeResult.Success;
        }

        if (hero.IsCastingSkill)
        {
            yield return NodeResult.Success;
        }

        // Runs before the gate so that the interval the gate uses is freshly computed.
        EvaluateSituation();

        if (lastReactionTime + reactionTimeInterval < Time.time)
        {
            lastReactionTime = Time.time;

            // Keeps the decisions that convert to true, highest score first. The LINQ sort is
            // stable, so on a tie Cast, listed first in decisions, stays ahead. Both actions may
            // run in the same pass, each only if its own cooldown has expired.
            List<DecisionMaker> decisionTodo = decisions.Where(x => x).OrderByDescending(x => x.ShouldDoValue).ToList();

            for (int i = 0; i < decisionTodo.Count; i++)
            {
                if (decisionTodo[i].action == DecisionMaker.Action.Summon && lastSummonTime + summonTimeInterval < Time.time)
                {
                    TrySummon();
                }
                else if (decisionTodo[i].action == DecisionMaker.Action.Cast && lastCastTime + castTimeInterval < Time.time)
                {
                    TryCast();
                }
            }
        }

        yield return NodeResult.Success;
    }

    /// <summary>
    /// While the local player's team is aiming a summon skill, pins the hero's move target to where
    /// it stands; otherwise the base mover logic runs. The GraphFragment calls only record which
    /// branch was taken, for analytics.
    /// </summary>
    protected override NodeResult UpdateMovementInternal()
    {
        GraphFragment gf = hero.AnaAgent.GraphFragment(GraphTarget.UpdateMovementReact);

        gf.If("Unit is summonning?", NodeFlag.NoFlag);

        //As long it targetting skill it will not keep moving
        if (hero.Team == Player.LocalPlayer.Team && SkillInputController.IsCapturing && SkillInputController.instance.TargetSkill.Category == SkillCategory.Summon)
        {
            gf.Do("Stop moving while using spell", NodeFlag.NoFlag);
            hero.AnaAgent.EndAndSubmitGraphFragment(GraphTarget.UpdateMovementReact, "Unit stops moving to use spell");
            hero.MoveTargetPosition = hero.Position;
            return NodeResult.Success;
        }

        gf.Transp(NodeFlag.Auto);
        //It uses original movement action function if it's not casting
        return base.UpdateMovementInternal();
    }

    #endregion Move

    #region Calculation

    /// <summary>
    /// Coroutine that polls once per frame until the attacking player's spell cards are loaded.
    /// After 10 seconds it logs an error every frame but keeps waiting; non-attacking players never
    /// get decisions built.
    /// </summary>
    System.Collections.IEnumerator WaitForPlayerInitialize()
    {
        float t = Time.time;

        if (hero.Player.Role == PlayerRole.Attack)
        {
            while (hero.Player.SpellCards == null)
            {
                if (t + 10 < Time.time)
                {
                    Debug.LogError("t + 10f < Time.time");
                    //Time is out while loading
                }
                yield return null;
            }

            shouldCast = new DecisionMaker(DecisionMaker.Action.Cast);
            shouldSummon = new DecisionMaker(DecisionMaker.Action.Summon);
            decisions = new List<DecisionMaker>() { shouldCast, shouldSummon };

            aiInitialized = true;
        }
    }

    /// <summary>
    /// Rebuilds both decision scores and all three intervals from scratch on each call, and the
    /// multipliers below compound. Example: battle time 0.6 and destruction 0.5 give cast and
    /// summon 1.2 s and reaction 1.8 s, with both scores at 4. If the hero is also under attack,
    /// these become 0.6 s, 0.6 s and 0.54 s.
    /// </summary>
    private void EvaluateSituation()
    {
        reactionTimeInterval = baseReactionTimeInterval;
        castTimeInterval = baseCastTimeInterval;
        summonTimeInterval = baseSummonTimeInterval;

        shouldCast.Reset();
        shouldSummon.Reset();

        GameplayManager g = GameplayManager.instance;
        //Evaluate situation:
        float battleTimeProgress = g.CurrentBattleTime / g.BattleTimeLimit;
        float buildingTakenProgress = g.CalcDestructionProgress(false);

        // Late in the battle and behind: a reaction of 0 stays 0 through every later
        // multiplication, so the reaction gate opens on every call and both force products below
        // evaluate to 0.
        if (battleTimeProgress > 0.8f && buildingTakenProgress < 0.8f)
        {
            castTimeInterval = 0.5f;
            summonTimeInterval = 0.5f;
            reactionTimeInterval = 0;
            shouldCast.Consider(true, 6);
            shouldSummon.Consider(true, 6);
        }
        else if (battleTimeProgress > 0.5f && buildingTakenProgress < 0.6f)
        {
            castTimeInterval = 0.3f * castTimeInterval;
            summonTimeInterval = 0.3f * summonTimeInterval;
            reactionTimeInterval = 0.3f * reactionTimeInterval;

            shouldCast.ConsiderAuto(4);
            shouldSummon.ConsiderAuto(4);
        }
        else if (battleTimeProgress > 0.3f && buildingTakenProgress < 0.4f)
        {
            castTimeInterval = 0.8f * castTimeInterval;
            summonTimeInterval = 0.8f * summonTimeInterval;
            reactionTimeInterval = 0.8f * reactionTimeInterval;

            shouldCast.ConsiderAuto(2);
            shouldSummon.ConsiderAuto(2);
        }

        if (hero.IsBeingAttacked)
        {
            castTimeInterval = 0.5f * castTimeInterval;
            summonTimeInterval = 0.5f * summonTimeInterval;
            reactionTimeInterval = 0.3f * reactionTimeInterval;
        }

        if (hero.LifeProgress < 0.7f)
        {
            castTimeInterval = 0.3f * castTimeInterval;
            summonTimeInterval = 0.3f * summonTimeInterval;
            reactionTimeInterval = 0.3f * reactionTimeInterval;
        }


        // Consider overwrites the flag, so low mana switches Cast off even after the phase check
        // switched it on, and it also takes 1 from the Cast score.
        float manaProgress = hero.Player.Mana / hero.Player.MaxMana;

        if (manaProgress > 0.75f)
        {
            castTimeInterval = 0.8f * castTimeInterval;
            shouldCast.Consider(true, 1);
        }
        else if (manaProgress < 0.25f)
        {
            castTimeInterval = 1.4f * castTimeInterval;
            shouldCast.Consider(false, 1);
        }

        // Own targetable, non-obstacle entities, used for the count, the anchor unit and the force
        // sums.
        myMoversInCurrentCheck = hero.Player.Entities.Where(x => x.IsTargetable && !x.IsObstacle).ToList();

        //if in my side minions have too few then the enemy probably pushed really hard
        if (myMoversInCurrentCheck.Count < minUnitAmount)
        {
            // Sets only the flag for Cast, and sets the flag plus 3 for Summon.
            shouldCast.Consider(true);
            shouldSummon.Consider(true, 3);
        }

        // Picks the own entity with the lowest x, falling back to the hero when the list is empty;
        // the enemy search below is anchored on it.
        Entity myAvgUnitPos = hero;
        float minX = float.MaxValue;

        foreach (var item in myMoversInCurrentCheck)
        {
            if (item.Position.x < minX)
            {
                minX = item.Position.x;
                myAvgUnitPos = item;
            }
        }

        //Find my units
        //Find their units
        enemyEntitiesInCurrentCheck =
            QuadTreeFinder.FindRect(myAvgUnitPos.QuadTreePosition, 30f, DestroyableSingleton<MapSettings>.instance.mapSize.y, (x => x.IsTargetable && x.Team != hero.Team));

        //Decide combat
        float myDps = 0;
        // Strength is summed only over entities that are Attackers: Attack times AttackSpeed for
        // damage rate, and Life for health.
        float myHp = 0;
        foreach (var item in myMoversInCurrentCheck)
        {
            Attacker myUnit = item as Attacker;
            if (myUnit != null)
            {
                myDps += (myUnit.Attack * myUnit.AttackSpeed);
                myHp += myUnit.Life;
            }
        }

        float enemyDps = 0f;
        float enemyHp = 0;
        foreach (var item in enemyEntitiesInCurrentCheck)
        {
            Attacker myUnit = item as Attacker;
            if (myUnit != null)
            {
                enemyDps += (myUnit.Attack * myUnit.AttackSpeed);
                enemyHp += myUnit.Life;
            }
        }

        // Kept separately for the outnumbered check and for TrySummon's threat ranking.
        enemyAttackersInCurrentChek = enemyEntitiesInCurrentCheck.Where(x => x is Attacker).ToList();

        // Losing check: enemy damage over one reaction interval would exceed our total life.
        // Example: enemy DPS 50 and an interval of 1.8 give 90, which is more than 80 life, so the
        // reaction interval drops to 0.36 s, cast gets +3 and summon gets −1.
        if (enemyDps * reactionTimeInterval > myHp)
        {
            reactionTimeInterval = 0.2f * reactionTimeInterval;
            castTimeInterval = 0.3f * castTimeInterval;

            shouldCast.ConsiderAuto(3);
            shouldSummon.ConsiderAuto(-1);
        }

        // Winning check, using the interval as already shortened above. With no enemies in range
        // enemyHp is 0, so any own damage and a nonzero interval trigger it and slow reactions by
        // a factor of 1.4.
        if (myDps * reactionTimeInterval > enemyHp)
        {
            reactionTimeInterval = 1.4f * reactionTimeInterval;

            shouldCast.ConsiderAuto(-1);
            shouldSummon.ConsiderAuto(-1);
        }

        //If the number of my entities are too less then I have to summon
        if (enemyAttackersInCurrentChek.Count > myMoversInCurrentCheck.Count * 1.3f)
        {
            // Adds 1 when enemy attackers outnumber own units by more than 1.3 to 1, for example
            // 14 against 10.
            shouldSummon.ConsiderAuto(1);
        }

        // The final verdict rescales each action's cooldown: by 0.2 when the action is on and by
        // 1.8 when it is off.
        if (shouldSummon)
        {
            summonTimeInterval = summonTimeInterval * 0.2f;
        }
        else
        {
            summonTimeInterval = summonTimeInterval * 1.8f;
        }

        if (shouldCast)
        {
            castTimeInterval = castTimeInterval * 0.2f;
        }
        else
        {
            castTimeInterval = castTimeInterval * 1.8f;
        }
    }

    #endregion Calculation

    #region Action
    /// <summary>
    /// Callback from UseSkill. On success it moves the skill to the back of CastSkills, so TryCast,
    /// which takes the first eligible skill in order, tries others first next time; it also starts
    /// the cast cooldown. Failed casts leave both the order and the timer unchanged.
    /// </summary>
    void OnCasted(Skill s, bool result)
    {
        ScriptableSkill cp = s as ScriptableSkill;
        if (result && cp != null)
        {
            hero.CastSkills.Remove(cp);
            hero.CastSkills.AddLast(cp);
            lastCastTime = Time.time;
        }
    }

    /// <summary>
    /// Same rotation and timestamp for summon usages, driven by the usage object that each
    /// TrySummon callback passes in.
    /// </summary>
    void OnSummoned(SummonSkillUsage s, bool result)
    {
        if (result)
        {
            hero.SummonSkillUsages.Remove(s);
            hero.SummonSkillUsages.AddLast(s);
            lastSummonTime = Time.time;
        }
    }

    /// <summary>
    /// Uses at most one skill per call: the first usable one that ShouldBeUsedByAI accepts. Area
    /// skills go to the position it returns and no-target skills get no position; other usage types
    /// are passed over and the loop continues.
    /// </summary>
    private void TryCast()
    {
        foreach (var s in hero.CastSkills)
        {
            Vector3? targetPos;
            if (hero.Player.CanUseSkill(s) && s.ShouldBeUsedByAI(myMoversInCurrentCheck, enemyEntitiesInCurrentCheck, out targetPos))
            {
                if (s.UsageType == SkillUsageType.AreaTarget && hero.Player.CanUseSkill(s))
                {
                    hero.Player.UseSkill(s, targetPos, new System.Action<Skill, bool>(OnCasted));
                    return;
                }
                else if (s.UsageType == SkillUsageType.NoTarget)
                {
                    if (hero.Player.CanUseSkill(s))
                    {
                        hero.Player.UseSkill(s, null, new System.Action<Skill, bool>(OnCasted));
                        return;
                    }
                }
            }
        }
    }

    #region Summon               

    /// <summary>
    /// Picks a random point 8 units from the hero on the XZ plane and snaps it to the NavMesh
    /// within 2 units. When NavMeshSafe reports failure it returns false and leaves pos on the
    /// unsnapped point.
    /// </summary>
    private bool RandomSummonPos(Vector3 heroPos, out Vector3 pos)
    {
        pos = Vector3.zero;
        RandomOnUnitCircle(ref pos);
        pos = heroPos + pos * 10f * .8f;

        //Summon on the ground, if possible
        Vector3 onNavMesh;
        bool a = pos.NavMeshSafe(2f, out onNavMesh);
        if (a)
        {
            pos = onNavMesh;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Summons at most one unit per call. With no enemy attackers in view it takes the first usable
    /// summon that can be placed. Otherwise it ranks distinct enemy types by hate value and asks
    /// the hero for a counter, falling back to the first usable summon that can be placed when none
    /// is offered.
    /// </summary>
    private void TrySummon()
    {
        //If there's no enemy then just summon anything will do.
        if (enemyAttackersInCurrentChek.Count == 0)
        {
            foreach (var s in hero.SummonSkillUsages)
            {
                if (!hero.Player.CanUseSkill(s.skill))
                {
                    continue;
                }
                Vector3 pos;
                bool found = RandomSummonPos(hero.Position, out pos);
                if (!found)
                {
                    continue;
                }
                hero.Player.UseSkill(s.skill, pos, new System.Action<Skill, bool>((skill, result) =>
                {
                    OnSummoned(s, result);
                }));
                return;
            }
        }

        //When categorizing the entities put in the most dangerous first. We're assuming if the enemy units are dangerous enough we'll summon the units that counter it
        //so as long as we can detect enemies we'll just put counter units.
        if (enemyAttackersInCurrentChek != null)
        {
            if (enemyAttackersInCurrentChek.Count > 0)
            {
                //Find the most dangerous enemy one
                Dictionary<string, Entity> name2AttackerEntity = new Dictionary<string, Entity>(enemyAttackersInCurrentChek.Count);

                foreach (var entity in enemyAttackersInCurrentChek)
                {
                    name2AttackerEntity[entity.CodeName] = entity;
                }

                // Entities whose categories carry the highest HateValue come first.
                List<Entity> threatsRankedByHate = name2AttackerEntity.Values.OrderByDescending(x => HateSystem.HateValue(x.EntityCategories)).ToList();
                SummonSkillUsage skillToUse = hero.GetBestSummonSkill(threatsRankedByHate);

                // If a counter skill is found but no spot can be placed, nothing is summoned this
                // pass.
                if (skillToUse != null)
                {
                    Vector3 summonPos;
                    bool b = RandomSummonPos(hero.Position, out summonPos);

                    if (b)
                    {
                        hero.Player.UseSkill(skillToUse.skill, summonPos, new System.Action<Skill, bool>((skill, result) =>
                        {
                            OnSummoned(skillToUse, result);
                        }));
                        return;
                    }
                }
                else
                {
                    foreach (var s in hero.SummonSkillUsages)
                    {
                        if (!hero.Player.CanUseSkill(s.skill))
                        {
                            continue;
                        }
                        Vector3 summonPos;
                        bool b = RandomSummonPos(hero.Position, out summonPos);

                        if (b)
                        {
                            hero.Player.UseSkill(s.skill, summonPos, new System.Action<Skill, bool>((skill, result) =>
                            {
                                OnSummoned(s, result);
                            }));
                            return;
                        }
                    }
                }
            }
            else
            {
                // Reached when no enemy attackers were seen and no summon could be placed above.
                // Moving lastReactionTime 3 seconds back lets the next reaction pass come that
                // much sooner.
                lastReactionTime -= 3;//We see no enemy, we can keep waiting
                Debug.Log("Hero AI: See no enemy, no summon!");
                return;
            }
        }
        else
        {
            // Summons with no position, using the first usable summon; the error log fires only
            // when no summon is usable.
            foreach (var s in hero.SummonSkillUsages)
            {
                if (!hero.Player.CanUseSkill(s.skill))
                {
                    continue;
                }
                hero.Player.UseSkill(s.skill, null, new System.Action<Skill, bool>((skill, result) =>
                {
                    OnSummoned(s, result);
                }));
                return;
            }

            Debug.LogError("Hero AI: Code should not reach here, check pls");
        }
    }

    /// <summary>
    /// Fills vec3 with a unit vector at a random angle in the XZ plane, with y = 0.
    /// </summary>
    private void RandomOnUnitCircle(ref Vector3 vec3)
    {
        float theta = Random.Range(0f, 2 * Mathf.PI);
        vec3.Set(Mathf.Sin(theta), 0, Mathf.Cos(theta));
    }

    #endregion Summon
    #endregion Action
}
