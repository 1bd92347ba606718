/*
 * Abstract base for one side of a match: it owns that side's entity list and mana pool, builds
 * units through the factory and sends skill use to its directly controlled attacker. Unit creation
 * goes through CreateUnit, which looks up init data, has EntityFactory build the entity, parents
 * it under this player, registers it in Entities and raises onEntityCreated; the Spawn methods
 * then call InitEntity on each result. Skill use starts in TryUseSkill: directional skills go
 * straight to UseSkill, and area-target skills wait for SkillInputController to supply a position.
 * Entities must be assigned before any member that reads it runs. LocalPlayer and EnemyPlayer are
 * static slots shared by all players.
 */
namespace Core.InGameModels
{
    using Core.Enums;
    using Core.Factory;
    using Core.InitData;
    using Core.Settings;
    using Core.InGameModels.Skills;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core.Delegates;
    using UnityEngine;

    /// <summary>
    ///     This is player class
    /// </summary>
    [DefaultValueOnAppResetClass]
    public abstract class Player : MonoBehaviour
    {
        #region Fields and Properties

        #region Events
        /// <summary>
        /// Static, so a handler added here hears from every player. InitEntities raises it once
        /// InitEntitiesInternal has finished, and any exception a handler throws is logged rather
        /// than thrown on.
        /// </summary>
        public static event Action<Player, List<Entity>> onStartGameInitEntities;
        /// <summary>
        /// Raised only from the Mana setter, with the value after clamping, and only when that
        /// value differs from the old one by more than float noise.
        /// </summary>
        public event Action<Player, float> onManaChanged;
        /// <summary>
        /// Raised by UseSkill after OnSkillRegistedToCastInternal has run and before the attacker
        /// controller receives the skill.
        /// </summary>
        public event Action<Skill, Vector3?> onSkillRegistedToCast;
        public event Action<Skill> onSkillActivated;
        /// <summary>
        /// Raised on a failed cast, on a summon placement UseSkill rejects, and when area-target
        /// input is cancelled.
        /// </summary>
        public event Action<Skill> onSkillCancel;
        /// <summary>
        /// Raised by CreateUnit before any caller has run InitEntity, so handlers receive an entity
        /// that is registered but not yet initialised.
        /// </summary>
        public event Action<Entity> onEntityCreated;
        #endregion

        #region Abstract fields
        public abstract List<Skill> SpellCards { get; }
        public abstract PlayerRole Role { get; }
        public abstract Hero Hero { get; }
        public abstract List<Skill> CalcSkillsToUse(bool getCards, bool getHeroSpecial);
        public abstract EntitySettings GetEntitySettings(string entityCodeName, bool isMainBase = false, bool isDragon = false);
        /// <summary>
        /// TryUseSkill checks this unless its caller passes checkIfCanUse = false.
        /// </summary>
        public abstract bool CanUseSkill(Skill skill);
        /// <summary>
        /// UseSkill reads this attacker's position for summon placement checks and hands every
        /// skill to its AttackerController, with no null check.
        /// </summary>
        public abstract Attacker DirectControllAttacker { get; }
        #endregion

        #region Statics
        /// <summary>
        /// Destroy clears this slot when it holds the player being destroyed.
        /// </summary>
        public static Player LocalPlayer { get; set; }

        public static Player EnemyPlayer { get; set; }
        #endregion

        #region Gameplay properties
        /// <summary>
        ///     Gets a value indicating whether this instance has alive entities.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance has alive entities; otherwise, <c>false</c>.
        /// </value>
        public bool HasAliveEntities
        {
            // An entity counts as alive when it is not an obstacle, not a trap and not Dead. A
            // null entry in Entities would throw here.
            get { return Entities.Any(x => !x.IsObstacle && !x.IsTrap && x.State != EntityState.Dead); }
        }

        public bool HasAliveNonHeroEntities
        {
            get
            {
                // Uses the same alive test as HasAliveEntities and also leaves out heroes.
                return Entities.Any(x => !x.IsHero && !x.IsObstacle && !x.IsTrap && x.State != EntityState.Dead);
            }
        }

        /// <summary>
        ///     Gets or sets the entities.
        /// </summary>
        /// <value>
        ///     The entities.
        /// </value>
        public List<Entity> Entities { get; set; }

        /// <summary>
        ///     Gets the deck power progress.
        /// </summary>
        /// <value>
        ///     The deck power progress.
        /// </value>
        public float DeckPowerProgress
        {
            // Always 0.5, whatever the player's state.
            get { return 0.5f; }
        }
        /// <summary>
        ///     Gets or sets the max mana.
        /// </summary>
        /// <value>
        ///     The max mana.
        /// </value>
        public float MaxMana { get; set; }
        /// <summary>
        /// Written only through the Mana setter, which keeps it within 0..MaxMana.
        /// </summary>
        private float mana;
        /// <summary>
        ///     Gets or sets the mana.
        /// </summary>
        /// <value>
        ///     The mana.
        /// </value>
        public float Mana
        {
            get
            {
                return mana;
            }
            set
            {
                var prevMana = mana;
                // Example: MaxMana 10 and mana 8, then setting 13 stores 10. If mana is already
                // 10, the stored value does not change and no event is raised. Lowering MaxMana
                // does not re-clamp mana until the next set.
                mana = Mathf.Clamp(value, 0f, MaxMana);
                if (onManaChanged != null && !Mathf.Approximately(prevMana, mana))
                {
                    onManaChanged(this, mana);
                }
            }
        }

        /// <summary>
        ///     Gets or sets the name of the player.
        /// </summary>
        /// <value>
        ///     The name of the player.
        /// </value>
        public string PlayerName { get; set; }

        /// <summary>
        ///     Gets or sets the team.
        /// </summary>
        /// <value>
        ///     The team.
        /// </value>
        public Team Team { get; set; }
        #endregion

        #endregion

        #region Gameplay logic
        /// <summary>
        /// The Destroy(x) calls inside resolve to UnityEngine.Object.Destroy, not to this method.
        /// Views and entity objects go first, then the player's own object. Entities itself is left
        /// as it is.
        /// </summary>
        public void Destroy()
        {
            foreach (var entity in Entities)
            {
                if (entity != null)
                {
                    if (entity.EntityView != null)
                    {
                        Destroy(entity.EntityView.gameObject);
                    }
                    Destroy(entity.gameObject);
                }
            }

            Destroy(gameObject);

            // Unity destroys objects at the end of the frame, so this instance can still be
            // compared and cleared from the static slots here.
            if (this.Equals(LocalPlayer))
            {
                LocalPlayer = null;
            }
            if (this.Equals(EnemyPlayer))
            {
                EnemyPlayer = null;
            }
        }

        /// <summary>
        ///     Creates the units.
        /// </summary>
        /// <param name="entityCodeName">Name of the entity code.</param>
        /// <param name="entitySettings">The entity settings.</param>
        /// <param name="count">The count.</param>
        /// <param name="forceSpawnPos2D">The force spawn pos.</param>
        /// <returns>List&lt;T&gt;.</returns>
        public virtual List<T> CreateUnits<T>(string entityCodeName, EntitySettings entitySettings, int count = 1, Vector2? forceSpawnPos2D = null, float? forceSpawnRot = null, bool randomizeOffset = true) where T : Entity
        {
            // Each null returned by CreateUnit is skipped, so the list can be shorter than count.
            // A count of zero or less gives an empty list.
            var resultList = new List<T>();
            for (var i = 0; i < count; i++)
            {
                var unit = CreateUnit<T>(entityCodeName, entitySettings, forceSpawnPos2D, forceSpawnRot, randomizeOffset);

                if (unit == null)
                {
                    continue;
                }

                resultList.Add(unit);
            }
            return resultList;
        }

        /// <summary>
        ///     Creates the unit.
        /// </summary>
        /// <param name="entityCodeName">Name of the entity code.</param>
        /// <param name="entitySettings">The entity settings.</param>
        /// <returns>T.</returns>
        public virtual T CreateUnit<T>(string entityCodeName, EntitySettings entitySettings, Vector2? forceSpawnPos2D = null, float? forceSpawnRot = null, bool randomizeOffset = true, bool localPos = false, bool ignoreNavmesh = false) where T : Entity
        {
            // If the regular unit lookup finds nothing, the dragon alternative is tried before the
            // factory is called.
            EntityInitData initData = InitDataManager.instance.GetUnitData(entityCodeName);
            if (initData == null)
            {
                initData = InitDataManager.instance.GetDragonUnitDataAlternative(entityCodeName);
            }

            var entity = EntityFactory.Instance.Create<T>(initData, entitySettings);

            // A failed build is not registered and raises no event.
            if (entity == null)
            {
                return null;
            }
            entity.transform.parent = transform;

            // Without a forced position, the entity keeps whatever position the factory gave it.
            // Subclasses may place it afterwards.
            if (forceSpawnPos2D != null)
            {
                entity.Position = forceSpawnPos2D.Value.ToVec3XZ();
            }

            // Guards against registering twice if the factory hands back an instance already in
            // the list.
            if (!Entities.Contains(entity))
            {
                Entities.Add(entity);
            }

            if (onEntityCreated != null)
            {
                onEntityCreated(entity);
            }

            return entity;
        }

        /// <summary>
        ///     Removes the unit.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public void RemoveUnit(Entity entity)
        {
            // Only registered entities are touched. Destroy(entity) removes the Entity component,
            // whereas Destroy() removes each entity's game object and view.
            if (Entities.Contains(entity))
            {
                Entities.Remove(entity);
                Destroy(entity);
            }
        }

        /// <summary>
        ///     Initializes the entities.
        /// </summary>
        public void InitEntities()
        {
            // Entities are initialised first, so handlers of onStartGameInitEntities see them
            // initialised with their controllers paused.
            InitEntitiesInternal();

            try
            {
                if (onStartGameInitEntities != null)
                {
                    onStartGameInitEntities(this, Entities);
                }
            }
            catch (Exception e)
            {
                // In a multicast delegate, a throwing handler stops the handlers after it. The
                // exception is logged here instead of ending InitEntities.
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// All units are created and registered first and only then initialised, so every unit
        /// already exists in Entities when any init logic runs. Units the factory fails to build
        /// are skipped.
        /// </summary>
        public List<Mover> SpawnUnitsForBarrack(string entityCodeName, Vector3 forceSpawnPos, int count = 1)
        {
            var entitySettings = GetEntitySettings(entityCodeName);
            var resultList = new List<Mover>();
            // Init data is looked up once for every unit, with no dragon fallback. Units bypass
            // CreateUnit/CreateUnits, so overrides of those methods do not run and onEntityCreated
            // is not raised.
            var entityInitData = InitDataManager.instance.GetUnitData(entityCodeName);
            for (var i = 0; i < count; i++)
            {
                var unit = EntityFactory.Instance.Create<Mover>(entityInitData, entitySettings);
                if (unit == null)
                {
                    continue;
                }
                unit.transform.parent = transform;
                unit.SetSpawnPosition(forceSpawnPos);
                if (!Entities.Contains(unit))
                {
                    Entities.Add(unit);
                }
                resultList.Add(unit);
            }

            foreach (var entity in resultList)
            {
                EntityFactory.Instance.InitEntity(entity);
            }

            return resultList;
        }

        /// <summary>
        /// The spawn position is reduced to its XZ components, so its y is dropped. Creation goes
        /// through the virtual CreateUnits, so subclass placement applies, and each unit is
        /// initialised after all have been created.
        /// </summary>
        public List<Mover> SpawnActiveUnits(string entityCodeName, int count = 1, Vector3? forceSpawnPos = null, bool randomizeOffset = true)
        {
            var entitySettings = GetEntitySettings(entityCodeName);
            Vector2? forceSpawnPos2D = null;
            if (forceSpawnPos != null)
            {
                forceSpawnPos2D = forceSpawnPos.Value.ToVec2XZ();
            }
            var objects = CreateUnits<Mover>(
                entityCodeName,
                entitySettings,
                count,
                forceSpawnPos2D,
                randomizeOffset:randomizeOffset );
            foreach (var entity in objects)
            {
                EntityFactory.Instance.InitEntity(entity);
            }

            return objects;
        }

        /// <summary>
        /// Same path as SpawnActiveUnits, but units are created and returned as plain Entity.
        /// </summary>
        public List<Entity> SpawnPassiveUnits(string entityCodeName, int count = 1, Vector3? forceSpawnPos = null, bool randomizeOffset = true)
        {
            var entitySettings = GetEntitySettings(entityCodeName);
            Vector2? forceSpawnPos2D = null;
            if (forceSpawnPos != null)
            {
                forceSpawnPos2D = forceSpawnPos.Value.ToVec2XZ();
            }
            var objects = CreateUnits<Entity>(
                entityCodeName,
                entitySettings,
                count,
                forceSpawnPos2D,
                randomizeOffset:randomizeOffset);
            foreach (var entity in objects)
            {
                EntityFactory.Instance.InitEntity(entity);
            }

            return objects;
        }


        /// <summary>
        /// Turns entity updates back on after InitEntitiesInternal paused them. Null entities and
        /// entities without a controller are skipped.
        /// </summary>
        public void EnableEntityControllers()
        {
            Entities.ForEach(x =>
                {
                    if (x != null && x.Controller != null)
                    {
                        x.Controller.IsUpdating = true;
                    }
                });
        }

        #endregion

        #region Skills
        /// <summary>
        ///     Uses the skill.
        /// </summary>
        /// <param name="skill">The skill.</param>
        public bool TryUseSkill(Skill skill, bool checkIfCanUse = true)
        {
            // A true result means the skill was accepted, not that it was cast. For area-target
            // skills it only means input capture has started.
            if (checkIfCanUse && !CanUseSkill(skill))
            {
                return false;
            }

            if (skill.UsageType == SkillUsageType.Directional)
            {
                UseSkill(skill);
            }

            if (skill.UsageType == SkillUsageType.AreaTarget)
            {
                SkillInputController.instance.Capture(skill);
                // The position the player picks comes back through OnAreaTargetChosen into
                // UseSkill with that position. A cancel goes to OnAreaTargetCancel.
                SkillInputController.instance.onSkillCastAutoClear += OnAreaTargetChosen;
                SkillInputController.instance.onSkillCancelAutoClear += OnAreaTargetCancel;
            }

            return true;
        }

        public void CancelSkill(Skill skill = null)
        {
            SkillInputController.instance.CancelCapture(skill);
        }

        public void UseSkill(Skill skill, Vector3? pos = null, Action<Skill, bool> onCasted = null)
        {
            // Placement checks apply only when a position is given and the skill is a summon that
            // cannot summon anywhere.
            if (pos != null) // use in place of summon skill
            {
                if (skill.Category == SkillCategory.Summon && !skill.CanSummonAnywhere)
                {
                    var look = pos.Value - DirectControllAttacker.Position;
                    var distance = look.magnitude;

                    // Only a hero attacker has a range limit. Example: attacker at origin and
                    // target (6,0,8) gives distance 10, which is allowed; (9,0,9) gives about
                    // 12.7, which is rejected.
                    if (DirectControllAttacker.IsHero && distance > 10f) //out of range place
                    {
                        if (onCasted != null)
                        {
                            onCasted(skill, false);
                        }

                        TriggerOnSkillCancel(skill);
                        return;
                    }

                    // Any collider on the AICollider layer between the attacker and the target
                    // point blocks the summon, whether or not the attacker is a hero.
                    var mask = LayerMask.GetMask(new string[] { "AICollider" });
                    var isRaycasted = Physics.Raycast(DirectControllAttacker.Position, look.normalized, distance, mask);
                    if (isRaycasted)
                    {
                        if (onCasted != null)
                        {
                            onCasted(skill, false);
                        }

                        TriggerOnSkillCancel(skill);
                        return;
                    }
                }
            }

            // Runs before the controller attempts the cast. PlayerAttacker deducts mana at this
            // point, so the cost is paid even if the cast later fails.
            OnSkillRegistedToCast(skill, pos);

            // When the controller reports back, this player's activated or cancel event is raised
            // first, then the caller's onCasted.
            DirectControllAttacker.AttackerController.UseSkill(
                skill,
                pos,
                (s, r) =>
                    {
                        OnSkillCasted(s, r);
                        if (onCasted != null)
                        {
                            onCasted(s, r);
                        }
                    });
        }

        /// <summary>
        /// The subclass hook runs before outside listeners, so they observe its effects, such as
        /// reduced mana.
        /// </summary>
        private void OnSkillRegistedToCast(Skill skill, Vector3? pos)
        {
            OnSkillRegistedToCastInternal(skill, pos);

            if (onSkillRegistedToCast != null)
            {
                onSkillRegistedToCast(skill, pos);
            }
        }

        protected virtual void OnSkillRegistedToCastInternal(Skill skill, Vector3? pos) { }

        /// <summary>
        /// Turns the controller's result into exactly one of onSkillActivated or onSkillCancel.
        /// </summary>
        private void OnSkillCasted(Skill skill, bool result)
        {
            if (result)
            {
                TriggerOnSkillActivated(skill);
            }
            else
            {
                TriggerOnSkillCancel(skill);
            }
        }

        public void TriggerOnSkillCancel(Skill skill)
        {
            if (onSkillCancel != null)
            {
                onSkillCancel(skill);
            }
        }

        public virtual void TriggerOnSkillActivated(Skill skill)
        {
            if (onSkillActivated != null)
            {
                onSkillActivated(skill);
            }
        }

        protected virtual void OnSkillCastedInternal(Skill skill, bool result) { }
        #endregion

        #region Helpers
        /// <summary>
        ///     Counts the alive entities.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int CountAliveEntities()
        {
            // Counts with the same alive test that HasAliveEntities uses.
            return Entities.Count(x => !x.IsObstacle && !x.IsTrap && x.State != EntityState.Dead);
        }

        /// <summary>
        ///     Calcs the cards count.
        /// </summary>
        /// <param name="skillCategory">Category of the skill.</param>
        /// <returns>System.Int32.</returns>
        public int CalcCardsCount(SkillCategory skillCategory)
        {
            // A null SpellCards gives 0 rather than throwing.
            return SpellCards == null ? 0 : SpellCards.Count(x => x.Category == skillCategory);
        }

        #endregion

        #region Protected logic
        /// <summary>
        /// Each entity is initialised, then its controller is paused until EnableEntityControllers
        /// runs. Exceptions are caught per entity, so one bad entity, including one without a
        /// controller, does not stop the rest.
        /// </summary>
        protected virtual void InitEntitiesInternal()
        {
            foreach (var entity in Entities)
            {
                if (entity == null)
                {
                    continue;
                }

                try
                {
                    EntityFactory.Instance.InitEntity(entity);
                    entity.Controller.IsUpdating = false;
                }
                catch (Exception e)
                {
                    Debug.LogError("Unable to init entity " + entity.CodeName + " because of: " + e);
                }
            }
        }

        /// <summary>
        ///     Sets the entity pos near.
        /// </summary>
        /// <param name="e">The e.</param>
        /// <param name="pos2D">The pos2 d.</param>
        /// <param name="exactPos">if set to <c>true</c> [exact pos].</param>
        /// <param name="localPos"></param>
        /// <param name="randMinRange">The rand minimum range.</param>
        /// <param name="randMaxRange">The rand maximum range.</param>
        protected void SetEntityPosNear(Entity e, Vector2 pos2D, bool exactPos = false, bool localPos = false, bool ignoreNavmesh = false, float randMinRange = 5f, float randMaxRange = 5f)
        {
            //rand pos near with navmesh limition
            Vector3 pos = new Vector3(pos2D.x, 0, pos2D.y);
            // With localPos, pos2D is treated as relative to this player's transform on X and Z.
            if (localPos)
            {
                pos.x += transform.position.x;
                pos.z += transform.position.z;
            }

            if (!exactPos)
            {
                // Radius is the random value scaled into the min..max range. With the defaults min
                // = max = 5, the first term is zero and the radius is always 5.
                var randV = Randomizer.GetRandomVal(this) * (randMaxRange - randMinRange) + randMinRange;
                pos += Randomizer.GetRandomVec2(this).ToVec3XZ() * randV;
                // Only the randomised path snaps height to ground level. An exact position keeps y
                // = 0 until the navmesh step moves it.
                pos.y = MapSettings.instance.groundY;
           }
            // Tries a nearby navmesh point within 10, then within 1000, then the closest navmesh
            // edge. If all three fail, the unchecked position is used.
            if (!ignoreNavmesh)
            {
                Vector3 newPos;
                //Check near point from NavMesh.
                //If not found, then check in large radius.
                //And if finally not founded, then use some specific point (may cause glitch for unit).
                if (pos.NavMeshSafe(10f, out newPos))
                {
                    pos = newPos;
                }
                else if (pos.NavMeshSafe(1000f,out newPos))
                {
                    pos = newPos;
                }
                else if (pos.NavMeshClosestEdge(out newPos))
                {
                    pos = newPos;
                }
            }

            e.SetSpawnPosition(pos);
        }
        #endregion


        #region Private logic
        /// <summary>
        /// Called by SkillInputController with the chosen point, which routes the skill into the
        /// positioned path of UseSkill.
        /// </summary>
        private void OnAreaTargetChosen(Skill skill, Vector3 pos)
        {
            UseSkill(skill, pos);
        }

        private void OnAreaTargetCancel(Skill skill)
        {
            TriggerOnSkillCancel(skill);
        }
        #endregion
    }
}
