/*
 * Builds game entities from prefabs, recycles them through a pool and keeps per-team lists of
 * live, initialised entities. Create first tries a pooled entity matching team and code name;
 * otherwise it loads a new prefab instance and pre-initialises it. New instances then need
 * InitEntity, which attaches the controller registered for the model's exact runtime type and adds
 * the entity to its team list. When an entity raises onCompletlyDisappear, it leaves every team
 * list and is deactivated into the pool. Lookups by id or team read only the team lists, so pooled
 * entities are not found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Delegates;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InitData;
using Core.Settings;
using UnityEngine;

namespace Core.Factory
{
    /// <summary>
    /// Clear2 below is marked to run on app reset, emptying the team lists and the pool of the
    /// single instance.
    /// </summary>
    [DefaultValueOnAppResetClass]
    public class EntityFactory : StaticSingleton<EntityFactory>
    {
        public const string entitiesDir = "Entities/";

        public event Action<Entity> onEntityInited;

        private Dictionary<Team, List<Entity>> entitiesOfTeam = new Dictionary<Team, List<Entity>>();
        /// <summary>
        /// Maps a model type to the controller component type that InitEntity adds; Boss shares
        /// MoverController.
        /// </summary>
        private Dictionary<Type, Type> modelControllers = new Dictionary<Type, Type>();
        private List<Entity> pool = new List<Entity>();

        public EntityFactory()
        {
            // Registration overwrites any earlier entry for the same model, so the last call per
            // type wins.
            RegisterModelController(typeof (Entity), typeof (EntityController));
            RegisterModelController(typeof (Attacker), typeof (AttackerController));
            RegisterModelController(typeof (AntiAirTrap), typeof (AntiAirTrapController));
            RegisterModelController(typeof (DecoyTrap), typeof(DecoyTrapController));
            RegisterModelController(typeof (ExplosiveTrap), typeof(ExplosiveTrapController));
            RegisterModelController(typeof(Mover), typeof(MoverController));
            RegisterModelController(typeof(Hero), typeof(HeroController));
            RegisterModelController(typeof(Boss), typeof(MoverController));
        }

        [DefaultValueOnAppResetMethod]
        public static void Clear2()
        {
            if (StaticSingleton<EntityFactory>.Instance != null)
            {
                StaticSingleton<EntityFactory>.Instance.entitiesOfTeam.Clear();

                StaticSingleton<EntityFactory>.Instance.Clear();
            }
        }

        /// <summary>
        /// Any exception, including a failed cast of a pooled entity to T, is logged with the
        /// package name and yields null.
        /// </summary>
        public T Create<T>(EntityInitData initData, EntitySettings setting) where T : Entity
        {
            try
            {
                // A pooled hit returns at once, already initialised and back in its team list, so
                // it skips the prefab load, subscription and analytics steps below.
                T entity = (T)TryGetFromPool(initData, setting);

                if (entity != null)
                {
                    return entity;
                }

                entity = AssetPool.LoadPrefabInstance<T>(initData.packageName, Vector3.zero, Quaternion.identity);

                entity.PreInitialize(initData, setting);
                entity.onCompletlyDisappear += OnEntityDisappear;

                EntityAndSpellAnalytics.Register(entity);

                return entity;
            }
            catch (Exception e)
            {
                Debug.LogError("Create entity error " + initData.packageName + "\n" + e);
                return null;
            }
        }

        /// <summary>
        /// Entities that are already initialised, such as pooled ones, return at once. The lookup
        /// uses the exact runtime type, so a subclass needs its own registration. Order matters:
        /// the controller component exists before Init runs, and the entity joins its team list and
        /// listeners are told only after PostInitialize.
        /// </summary>
        public void InitEntity(Entity entity)
        {
            if (entity.Initialized)
            {
                return;
            }

            Type controllerType;
            modelControllers.TryGetValue(entity.GetType(), out controllerType);
            entity.gameObject.AddComponent(controllerType);

            entity.Init(entity.InitData, entity.Settings);

            EntityController controller = entity.GetComponent<EntityController>();
            controller.Initialize(entity);

            entity.PostInitialize(controller);
            CheckEntitiesOfTeamInit(entity.Team).Add(entity);

            if (onEntityInited != null)
            {
                onEntityInited(entity);
            }
        }

        /// <summary>
        /// Returns the stored live list when the team has one; otherwise it returns a fresh empty
        /// list that is not stored, so adding to it registers nothing.
        /// </summary>
        public List<Entity> GetEntitiesOfTeam(Team team)
        {
            if (entitiesOfTeam.ContainsKey(team))
            {
                return entitiesOfTeam[team];
            }
            else
            {
                return new List<Entity>();
            }
        }

        public void AddEntityToPool(Entity entity)
        {
            entity.gameObject.SetActive(false);
            pool.Add(entity);
        }

        public void Clear()
        {
            entitiesOfTeam.Clear();
            pool.Clear();
        }

        public void PoolNullRemove()
        {
            pool = pool.Where(e => e != null).ToList();
        }

        /// <summary>
        /// Id -1 returns null without logging, while any other miss logs an error. Team lists are
        /// searched in dictionary order and the first match wins.
        /// </summary>
        public Entity GetEntityByID(int id)
        {
            if (id == -1)
            {
                return null;
            }

            foreach (List<Entity> entityList in entitiesOfTeam.Values)
            {
                var e = entityList.Find(x => x.Id == id);
                if (e != null)
                {
                    return e;
                }
            }

            Debug.LogError("No entity with id= " + id + " found");
            return null;
        }

        /// <summary>
        /// Lazy over the live team lists, so initialising or removing entities while iterating
        /// changes the lists being walked.
        /// </summary>
        public IEnumerable<Entity> GetAllEntities()
        {
            foreach (KeyValuePair<Team, List<Entity>> pair in entitiesOfTeam)
            {
                foreach (var entity in pair.Value)
                {
                    yield return entity;
                }
            }
        }

        private void RegisterModelController(Type model, Type controller)
        {
            modelControllers[model] = controller;
        }

        private List<Entity> CheckEntitiesOfTeamInit(Team team)
        {
            List<Entity> list = null;
            if (!entitiesOfTeam.TryGetValue(team, out list))
            {
                list = new List<Entity>();
                entitiesOfTeam[team] = list;
            }

            return list;
        }

        /// <summary>
        /// Matches on the owning player's team and the init data's code name, and takes the first
        /// match in pool order. Returning right after Remove keeps the foreach from advancing over
        /// the changed list.
        /// </summary>
        private Entity TryGetFromPool(EntityInitData initData, EntitySettings setting)
        {
            foreach (Entity e in pool)
            {
                if (e.Team == setting.player.Team && e.CodeName == initData.entityCodeName)
                {
                    e.gameObject.SetActive(true);
                    e.Reset();
                    pool.Remove(e);
                    // Already initialised, so InitEntity skips it: it rejoins its team list here.
                    CheckEntitiesOfTeamInit(e.Team).Add(e);
                    return e;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the entity from every team list, since its team is not looked up, and then pools
        /// it.
        /// </summary>
        private void OnEntityDisappear(Entity entity)
        {
            foreach (List<Entity> entityList in entitiesOfTeam.Values)
            {
                entityList.Remove(entity);
            }

            AddEntityToPool(entity);
        }
    }
}
