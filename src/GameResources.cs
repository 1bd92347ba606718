/*
 * Works out which entity, skin and skill prefabs a match needs, then loads the map and preloads
 * those assets before gameplay starts. GetGameAssets collects package names in three lists, one
 * each for entities, skins and skills, and turns them into AssetKeys. The AddTo*List helpers drop
 * repeated names. It draws on the defender's chests, dragon, entities, boss and guardian skills,
 * the attacker's hero, entities and skills, and, in build mode, the user's building cards. LoadMap
 * stores MapName and then preloads the map bundle or loads the scene. For the map scene,
 * OnLevelWasLoaded starts a coroutine that preloads the assets, then their instances, and then
 * calls GameManager.InitGameplay. After login, cards added to the card book during gameplay are
 * preloaded through LoadCard.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.Factory;
using Core.InitData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Core.Settings;
using ZenleRix;
using static Core.InitData.GameInitData;

/// <summary>
/// A MonoBehaviour driven by Unity callbacks. Start wires up the login and card-book events,
/// OnLevelWasLoaded starts resource loading, and OnDestroy removes the event handlers.
/// </summary>
public class GameResources : MonoBehaviour
{
    /// <summary>
    /// Added to the skin list only in build mode, next to the fixed skins taken from DragonManager.
    /// </summary>
    public const string goblinMerchantSkin = "GoblinMerchant";

    /// <summary>
    /// Set only by LoadMapPrefab in bundle mode, so it stays null when scenes load directly.
    /// UnloadMap destroys it.
    /// </summary>
    private GameObject mapObject;
    /// <summary>
    /// Maps each asset to how many instances to preload. LoadResources_Coroutine rebuilds it on
    /// each run, and OnFinishedAssetsLoading reads it afterwards as parallel key and value arrays.
    /// </summary>
    private Dictionary<AssetKey, int> assetsToPreload = new Dictionary<AssetKey, int>();

    /// <summary>
    /// Raised with the number of entries in assetsToPreload just before instance preloading starts.
    /// </summary>
    public static event Action<int> onPreloadInstancesAfterFinishedAssetsLoading;
    /// <summary>
    /// Raised with the number of assets just before asset preloading starts, so listeners can size
    /// progress displays.
    /// </summary>
    public static event Action<int> onPreloadAssets;

    /// <summary>
    /// Set by LoadMap. It names both the scene bundle key and the scene that OnLevelWasLoaded waits
    /// for.
    /// </summary>
    string MapName { get; set; }

    /// <summary>
    /// Read from the GameManager singleton on each access, so the coroutine sees whatever setup is
    /// current when it runs.
    /// </summary>
    Core.Models.GameSetup GameSetup
    {
        get
        {
            return GameManager.instance.GameSetup;
        }
    }

    Core.Settings.PlayerDefendSettings PlayerDefendSettings
    {
        get
        {
            return GameManager.instance.PlayerDefendSettings;
        }
    }

    Core.Settings.PlayerAttackSettings PlayerAttackSettings
    {
        get
        {
            return GameManager.instance.PlayerAttackSettings;
        }
    }

    /// <summary>
    /// The lists are filled in a fixed order: dummies, defender chests, dragon, defend entities,
    /// boss, guardian skills, attacker content and build-mode extras. The returned array holds all
    /// entity keys, then all skin keys, then all skill keys. The enemy flag for skins is
    /// !isPlayerDefender for defender-side content and isPlayerDefender for the attacker's entities
    /// and skills.
    /// </summary>
    public static AssetKey[] GetGameAssets(Core.Models.GameSetup gameSetup, Core.Settings.PlayerDefendSettings playerDefendSettings,
            Core.Settings.PlayerAttackSettings playerAttackSettings)
    {
        List<string> entityPrefabs = new List<string>();
        List<string> skinPrefabs = new List<string>();
        List<string> skillPrefabs = new List<string>();
        List<AssetKey> assetList = new List<AssetKey>();

        // Runs first and unconditionally, so the dummy prefabs are in every result.
        AddDummyAssets(skinPrefabs, entityPrefabs, skillPrefabs);

        var isPlayerDefender = false;
        var user = playerDefendSettings.GetUser();
        if (user != null)
        {
            // True only when the defending user is local and plays the West team. It stays false
            // when there is no defend user, which makes defender content use enemy skins where the
            // entity supports them.
            isPlayerDefender = user.IsLocalUser && playerDefendSettings.team == Core.Enums.Team.West;

            foreach (UserChest chest in user.Chests)
            {
                if (chest == null) continue;

                // Chests are matched to init data by code name. A chest with no match is logged
                // and skipped, and the rest still load.
                var initData = InitDataManager.instance.Chests.Find(x => x.chestCodeName == chest.chestCodeName);
                if (initData == null)
                {
                    Debug.LogError("[GameResources] Chest InitData not found, codeName = " + chest.chestCodeName);
                    continue;
                }
                AddToSkinPrefabList(skinPrefabs, initData.chestSkinName, false);
            }


            foreach (UserGoblinChestWorker goblin in user.ChestGoblins)
            {
                if (goblin == null) continue;

                // Every goblin worker uses the skin of the first worker init data entry. Because
                // skin names are deduplicated, any number of goblins adds only one entry.
                var workerInitData = InitDataManager.instance.UserChestWorkers[0];
                AddToSkinPrefabList(skinPrefabs, workerInitData.workerSkinName, false);
            }
        }
        else if (gameSetup.enemyMode == EnemyMode.Bot)
        {
            // With no defend user in a bot match, the chest skin name comes from the defender's
            // player name.
            AddToSkinPrefabList(skinPrefabs, UserChestBaseView.GetCampaignChestSkinName(playerDefendSettings.playerName), false);
        }
        else
        {
            // Otherwise the chest skins are taken as listed in the defend settings'
            // fakeChestSkinsFromReplay.
            foreach (var chestSkinName in playerDefendSettings.fakeChestSkinsFromReplay)
            {
                AddToSkinPrefabList(skinPrefabs, chestSkinName, false);
            }
        }

        // Offset 0 loads the next stage of the defender's dragon.
        AddDragonPrefabs(
                playerDefendSettings.dragon,
                entityPrefabs,
                skinPrefabs,
                skillPrefabs,
                0 // dragonStageOffset
        );

        AddSkinsForDefendSettings(gameSetup, playerDefendSettings, entityPrefabs, skinPrefabs, skillPrefabs, isPlayerDefender);

        // Runs after the defend entities. The boss shares the same lists, so assets it shares with
        // them are not added twice.
        AddBossSkin(gameSetup, playerDefendSettings, entityPrefabs, skinPrefabs, skillPrefabs, isPlayerDefender);

        // Guardian skills and all attacker content are gathered only in Pvp and only when attack
        // settings are given.
        if (playerAttackSettings != null && gameSetup.gameMode == GameMode.Pvp)
        {
            AddGuardianSkillsForDefendSettings(gameSetup, playerDefendSettings, entityPrefabs, skinPrefabs, skillPrefabs, isPlayerDefender);
        }

        if (playerAttackSettings != null && gameSetup.gameMode == GameMode.Pvp)
        {
            // An empty heroId skips the hero, and AddHeroPrefabs also returns early on missing
            // init data.
            if (StringExtensions.IsNotNullOrEmpty(playerAttackSettings.heroId))
            {
                var heroInitData = InitDataManager.instance.GetUnitData(playerAttackSettings.heroId);
                AddHeroPrefabs(entityPrefabs, skinPrefabs, skillPrefabs, heroInitData);
            }
            foreach (var eSettings in playerAttackSettings.entitySettings)
            {
                AddEntityPrefab(eSettings.entityCodeName, entityPrefabs);
                // The entity's own settings are passed so that its level picks the matching skin.
                AddEntitySkinPrefab(eSettings.entityCodeName, isPlayerDefender, eSettings, skinPrefabs);

                // Entities that this entity's skills spawn are collected here and then expanded by
                // one level.
                List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
                AddEntitySkillPrefabs(eSettings.entityCodeName, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);

                //get the extra prefabs from the skills that spawn new entities
                foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
                {
                    AddEntityPrefab(entityCodeName, entityPrefabs);
                    // The side of a spawned entity is not known, so both the normal and the enemy
                    // skin variants are added. The enemy variant only differs when the entity uses
                    // enemy skins.
                    AddEntitySkinPrefab(entityCodeName, true, null, skinPrefabs);
                    AddEntitySkinPrefab(entityCodeName, false, null, skinPrefabs);
                    //here the ID is irrelevant, just need to continue adding new entity prefabs
                    List<string> noSpawnedEntities = null;
                    // A null list turns off further collection, so entities spawned by spawned
                    // entities are not followed.
                    AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
                }
            }

            foreach (var sSettings in playerAttackSettings.skillSettings)
            {
                var skillInitData = InitDataManager.instance.GetSkillData(sSettings.skillCodeName);
                // Skills whose category is None are skipped before their package is added, because
                // the buff-skill comment says they have no prefab.
                if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab
                AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

                string entityInstanceId;
                // A skill whose first EntityId input names an entity, such as a summon, also needs
                // that entity's prefab, skin and skills.
                if (skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
                {
                    AddEntityPrefab(entityInstanceId, entityPrefabs);
                    AddEntitySkinPrefab(entityInstanceId, isPlayerDefender, null, skinPrefabs);
                    List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
                    AddEntitySkillPrefabs(entityInstanceId, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);

                    //get the extra prefabs from the skills that spawn new entities
                    foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
                    {
                        AddEntityPrefab(entityCodeName, entityPrefabs);
                        AddEntitySkinPrefab(entityCodeName, true, null, skinPrefabs);
                        AddEntitySkinPrefab(entityCodeName, false, null, skinPrefabs);
                        //here the ID is irrelevant, just need to continue adding new entity prefabs
                        List<string> noSpawnedEntities = null;
                        AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
                    }
                }
            }
        }

        // Build mode adds tutorial hero skins, the user's building targets and a fixed set of
        // editor skins.
        if (gameSetup.isBuildMode)
        {
            var tutorialManager = TutorialManager.instance;
            // Stage types are compared by order. Any stage up to EditDeck_FinishWithEdit still
            // needs the hero-selection skins, which are added with the non-enemy variant.
            if (tutorialManager != null && tutorialManager.CurrentTutorialStage != null && tutorialManager.CurrentTutorialStage.stageType <= TutorialStageType.EditDeck_FinishWithEdit)
            {
                var heroList = InitDataManager.instance.GameSettings.heroSelectionList;
                foreach (var heroCardName in heroList)
                {
                    AddEntitySkinPrefab(heroCardName, false, null, skinPrefabs);
                }
            }

            // Each card the local user owns is checked. Only Building cards with a target code
            // name add prefabs, and their skills are added without spawn expansion.
            foreach (var card in BackendServices.instance.User.Cards.Values)
            {
                var gameCard = InitDataManager.instance.FindGameCard(card.CodeName);
                if (gameCard == null) continue;

                if (gameCard.category == Core.Enums.CardCategory.Building)
                {
                    if (StringExtensions.IsNotNullOrEmpty(gameCard.targetCodeName))
                    {
                        AddEntityPrefab(gameCard.targetCodeName, entityPrefabs);
                        AddEntitySkinPrefab(gameCard.targetCodeName, !isPlayerDefender, null, skinPrefabs);
                        List<string> noSpawnedEntities = null;
                        AddEntitySkillPrefabs(gameCard.targetCodeName, skillPrefabs, ref noSpawnedEntities);
                    }
                }
            }

            AddToSkinPrefabList(skinPrefabs, DragonManager.instance.whiteSheepSkinName, false);
            AddToSkinPrefabList(skinPrefabs, DragonManager.instance.ballSkinName, false);
            AddToSkinPrefabList(skinPrefabs, DragonManager.instance.dummySkinName, false);
            AddToSkinPrefabList(skinPrefabs, goblinMerchantSkin, false);
        }

        // Each list is already free of repeats, so each name appears once per asset type.
        foreach (var entityPrefab in entityPrefabs)
        {
            assetList.Add(new AssetKey(entityPrefab, AssetType.EntityPrefab));
        }

        foreach (var skinPrefab in skinPrefabs)
        {
            assetList.Add(new AssetKey(skinPrefab, AssetType.SkinPrefab));
        }

        foreach (var skillPrefab in skillPrefabs)
        {
            assetList.Add(new AssetKey(skillPrefab, AssetType.SkillPrefab));
        }

        return assetList.ToArray();
    }

    /// <summary>
    /// Adds fixed placeholder entity, skill and skin packages. Skins use the non-enemy variant.
    /// </summary>
    private static void AddDummyAssets(List<string> skinPrefabs, List<string> entityPrefabs, List<string> skillPrefabs)
    {
        AddToEntityPrefabList(entityPrefabs, "DummyAttacker");
        AddToEntityPrefabList(entityPrefabs, "DummyMover");
        AddToEntityPrefabList(entityPrefabs, "DummyEntity");

        AddToSkillPrefabList(skillPrefabs, "DummySkill");
        AddToSkillPrefabList(skillPrefabs, "DummySpawnSkill");

        AddToSkinPrefabList(skinPrefabs, "DummySkin", false);
        AddToSkinPrefabList(skinPrefabs, "DummyMisc", false);
        AddToSkinPrefabList(skinPrefabs, "DummyBuildable", false);
        AddToSkinPrefabList(skinPrefabs, "DummyChest", false);
    }

    /// <summary>
    /// The hero's package name is used both as its entity prefab and as its non-enemy skin. Only
    /// the hero's direct skills are added, with no spawned-entity expansion.
    /// </summary>
    private static void AddHeroPrefabs(
            List<string> entityPrefabs,
            List<string> skinPrefabs,
            List<string> skillPrefabs,
            Core.InitData.EntityInitData heroInitData
    )
    {
        if (heroInitData == null) return;

        AddToEntityPrefabList(entityPrefabs, heroInitData.packageName);
        AddToSkinPrefabList(skinPrefabs, heroInitData.packageName, false);

        foreach (var skillCodeName in heroInitData.skillsCodeNames)
        {
            var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
            if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab
            AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);
        }
    }

    /// <summary>
    /// The map name must be stored first, because OnLevelWasLoaded and OnMapPreloaded both read it.
    /// </summary>
    public void LoadMap(string mapName)
    {
        MapName = mapName;

        // In bundle mode the map scene bundle is downloaded and preloaded as a batch of one, and
        // OnMapPreloaded runs when the batch finishes.
        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadScenePreloadBundle " + mapName);

            var assetPreloadData = new AssetPreloadData[] { 
                new AssetPreloadData (new AssetKey(MapName, AssetType.MapScene), BundlePreloadType.DownloadAndPreload)
            };

            AssetPreloadManager.instance.PreloadBatch(assetPreloadData, this.OnMapPreloaded);
        }
        else
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadScene " + MapName);
            // Single-mode load replaces the open scenes. The flow points bracket this call, and
            // OnLevelWasLoaded later picks up the map.
            SceneManager.LoadScene(MapName);
            GameFlowAnalyser.RegisterEndFlowPoint("LoadScene " + MapName, true);
        }
    }

    /// <summary>
    /// Opens the chest and hero hall next to the current scene. It returns at once if a hall
    /// instance already exists, so the hall is not loaded twice.
    /// </summary>
    public void LoadHeroChestMap()
    {
        if (ChestAndHeroHall.instance != null)
        {
            return;
        }

        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadScenePreloadBundle " + SceneName.GUIChestAndHeroHall);

            var assetPreloadData = new AssetPreloadData[] { 
                new AssetPreloadData (new AssetKey(SceneName.GUIChestAndHeroHall.ToString(), AssetType.GUIScene), BundlePreloadType.DownloadAndPreload)
            };

            AssetPreloadManager.instance.PreloadBatch(assetPreloadData, this.OnMapPreloaded);
        }
        else
        {
            GameFlowAnalyser.RegisterFlowPoint("LoadScene " + SceneName.GUIChestAndHeroHall);
            // Additive mode keeps the map loaded, which is why OnLevelWasLoaded has to tell this
            // scene apart from the map.
            SceneManager.LoadScene(SceneName.GUIChestAndHeroHall.ToString(), LoadSceneMode.Additive);
            GameFlowAnalyser.RegisterEndFlowPoint("LoadScene " + SceneName.GUIChestAndHeroHall, true);
        }
    }

    /// <summary>
    /// Closes the flow point named after MapName, which matches the one opened by LoadMap's bundle
    /// path.
    /// </summary>
    void OnMapPreloaded()
    {
        GameFlowAnalyser.RegisterEndFlowPoint("LoadScenePreloadBundle " + MapName, false);
    }

    public void UnloadMap()
    {
        // Unity's object check is false for an object that was never created or was already
        // destroyed, so calling this twice or before a map load does nothing.
        if (mapObject)
        {
            Destroy(mapObject);
        }
    }

    /// <summary>
    /// Outside bundle mode every card counts as loaded. In bundle mode it returns false when the
    /// card has no init data or the local user owns no card with its base code name, and otherwise
    /// true. It checks card data and ownership, not the asset pool itself.
    /// </summary>
    public bool IsCardLoaded(string cardCodeName)
    {
        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            var gameCard = InitDataManager.instance.FindGameCard(cardCodeName);
            var userCard = User.LocalUser.FindGameCardByBaseCodeName(Card.CardToBaseCodeName(cardCodeName));
            if (gameCard == null)
            {
                return false;
            }
            else if (userCard == null)
            { 
                return false;
            }
        }

        return true;
    }

    private static void AddBossSkin(
        Core.Models.GameSetup gameSetup,
        PlayerDefendSettings playerDefendSettings,
        List<string> entityPrefabs,
        List<string> skinPrefabs,
        List<string> skillPrefabs,
        bool isPlayerDefender)
    {
        var boss = playerDefendSettings.boss;
        // Having no boss is normal. It is logged only for bot Pvp matches, and either way no boss
        // assets are added.
        if (boss == null)
        {
            if (gameSetup.enemyMode == EnemyMode.Bot
                    && gameSetup.gameMode == GameMode.Pvp)
            {
                Debug.LogError("Null boss in defend settings of player: " + playerDefendSettings.playerName);
            }
            return;
        }

        // Stops when the boss has no unit data, so its skin and skills are not looked up.
        var entityInitData = AddEntityPrefab(boss.CodeName, entityPrefabs);
        if (entityInitData == null)
        {
            Debug.LogError("Not found init data to for: " + boss.CodeName);
            return;
        }

        // The boss settings decide which level skin is used.
        AddEntitySkinPrefab(boss.CodeName, !isPlayerDefender, boss.Settings, skinPrefabs);

        List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
        AddEntitySkillPrefabs(boss.CodeName, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);

        //get the extra prefabs from the skills that spawn new entities
        foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
        {
            AddEntityPrefab(entityCodeName, entityPrefabs);
            AddEntitySkinPrefab(entityCodeName, !isPlayerDefender, null, skinPrefabs);
            //here the ID is irrelevant, just need to continue adding new entity prefabs
            List<string> noSpawnedEntities = null;
            AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
        }

        // Outside build mode the boss's skills are walked again so that entities its skills spawn
        // are expanded one level deeper. Re-adding the skill packages has no effect because of
        // deduplication.
        if (!gameSetup.isBuildMode)
        {
            foreach (var skillCodeName in entityInitData.skillsCodeNames)
            {
                var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
                if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab
                AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

                string entityInstanceId;
                if (skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
                {
                    AddEntityPrefab(entityInstanceId, entityPrefabs);
                    AddEntitySkinPrefab(entityInstanceId, !isPlayerDefender, null, skinPrefabs);

                    //get the extra prefabs from the skills that spawn new entities
                    List<string> skillSpawnedEntityCodeNames = new List<string>();
                    AddEntitySkillPrefabs(entityInstanceId, skillPrefabs, ref skillSpawnedEntityCodeNames);
                    foreach (var spawnedCodeName in skillSpawnedEntityCodeNames)
                    {
                        AddEntityPrefab(spawnedCodeName, entityPrefabs);
                        // Entities spawned two levels down get both skin variants, since their
                        // side is not known.
                        AddEntitySkinPrefab(spawnedCodeName, true, null, skinPrefabs);
                        AddEntitySkinPrefab(spawnedCodeName, false, null, skinPrefabs);
                        //here the ID is irrelevant, just need to continue adding new entity prefabs
                        List<string> noSpawnedEntities = null;
                        AddEntitySkillPrefabs(spawnedCodeName, skillPrefabs, ref noSpawnedEntities);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each defend entity is handled on its own, so a failure in one is logged without stopping the
    /// others. Growables then add a skin chosen by arena level.
    /// </summary>
    private static void AddSkinsForDefendSettings(
        Core.Models.GameSetup gameSetup,
        PlayerDefendSettings playerDefendSettings,
        List<string> entityPrefabs,
        List<string> skinPrefabs,
        List<string> skillPrefabs,
        bool isPlayerDefender)
    {
        //add skins from initial database
        foreach (var entity in playerDefendSettings.entities)
        {
            AddEntityInstanceSkins(gameSetup, playerDefendSettings, entityPrefabs, skinPrefabs, skillPrefabs, isPlayerDefender, entity);
        }

        // Growable skins are picked by the local user's current arena, not by the defender's.
        var arenaLevel = User.LocalUser.GetCurrentArena().level;
        foreach (var growable in playerDefendSettings.growables)
        {
            var growableInitData = InitDataManager.instance.FindGrowable(growable.CodeName);
            // Arena level 3 asks for index 2, and the first skin is passed as the fallback.
            // Growables add only a skin, with no entity prefab or enemy suffix.
            var skinName = growableInitData.skinCodeNames.At(arenaLevel - 1, growableInitData.skinCodeNames[0]);

            if (!skinPrefabs.Contains(skinName)) skinPrefabs.Add(skinName);
        }
    }

    /// <summary>
    /// Each guardian skill adds its package. Entity-spawning skills also add the spawned entity
    /// with the defender-side skin variant and one more level of spawned entities.
    /// </summary>
    private static void AddGuardianSkillsForDefendSettings(
        Core.Models.GameSetup gameSetup,
        PlayerDefendSettings playerDefendSettings,
        List<string> entityPrefabs,
        List<string> skinPrefabs,
        List<string> skillPrefabs,
        bool isPlayerDefender)
    {
        //add skills
        foreach (var skillCodeName in playerDefendSettings.guardianSkillCodeNames)
        {
            var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
            if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab
            AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

            string entityInstanceId;
            if (skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
            {
                AddEntityPrefab(entityInstanceId, entityPrefabs);
                AddEntitySkinPrefab(entityInstanceId, !isPlayerDefender, null, skinPrefabs);

                //get the extra prefabs from the skills that spawn new entities
                List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
                AddEntitySkillPrefabs(entityInstanceId, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);
                foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
                {
                    AddEntityPrefab(entityCodeName, entityPrefabs);
                    AddEntitySkinPrefab(entityCodeName, true, null, skinPrefabs);
                    AddEntitySkinPrefab(entityCodeName, false, null, skinPrefabs);
                    //here the ID is irrelevant, just need to continue adding new entity prefabs
                    List<string> noSpawnedEntities = null;
                    AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
                }
            }
        }
    }

    /// <summary>
    /// Adds one defend entity's prefab, skin, skills and spawned entities. Any exception is caught
    /// and logged with the entity's code name. Entries added before the exception stay in the
    /// lists.
    /// </summary>
    private static void AddEntityInstanceSkins(
        Core.Models.GameSetup gameSetup,
        PlayerDefendSettings playerDefendSettings,
        List<string> entityPrefabs,
        List<string> skinPrefabs,
        List<string> skillPrefabs,
        bool isPlayerDefender,
        EntityInstance entity
    )
    {
        if (entity == null)
        {
            Debug.LogError("Null entity in defend settings of player: " + playerDefendSettings.playerName);
            return;
        }

        try
        {
            // Stops for this entity when there is no unit data, so nothing else about it is looked
            // up.
            var entityInitData = AddEntityPrefab(entity.CodeName, entityPrefabs);

            if (entityInitData == null)
            {
                Debug.LogError("Not found init data to for: " + entity.CodeName);
                return;
            }

            // There's no player level setting for Bases yet, but for PvE and tutorials, we need to set the level right here.
            // Otherwise, we'd need to make a PvE MainBaseDefendSettings handler.
            if (entityInitData.entityCategories.Contains(EntityCategory.Base))
            {
                // This writes into the defend settings passed in, so the level stays on the entity
                // after this call. It has to run before AddEntitySkinPrefab, which picks the skin
                // from settings.level; for example, a main base level of 2 selects skinNames[1].
                if (entity.Settings == null) entity.Settings = new EntitySettings();
                entity.Settings.level = InitDataManager.instance.GetPlayerLevelConfig(playerDefendSettings.userLevel).mainBaseLevel;
            }

            // The defender-side enemy flag is used, so a local West defender gets normal skins and
            // everyone else gets enemy skins where the entity supports them.
            AddEntitySkinPrefab(entity.CodeName, !isPlayerDefender, entity.Settings, skinPrefabs);

            List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
            AddEntitySkillPrefabs(entity.CodeName, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);
            //get the extra prefabs from the skills that spawn new entities
            foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
            {
                AddEntityPrefab(entityCodeName, entityPrefabs);
                AddEntitySkinPrefab(entityCodeName, true, null, skinPrefabs);
                AddEntitySkinPrefab(entityCodeName, false, null, skinPrefabs);
                //here the ID is irrelevant, just need to continue adding new entity prefabs
                List<string> noSpawnedEntities = null;
                AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
            }

            // Skipped in build mode. Otherwise the entity's skills are walked again to expand
            // spawned entities one level deeper, as for the boss.
            if (!gameSetup.isBuildMode)
            {
                //add entity's skill prefabs
                foreach (var skillCodeName in entityInitData.skillsCodeNames)
                {
                    var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
                    if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab
                    AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

                    string entityInstanceId;
                    if (skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
                    {
                        AddEntityPrefab(entityInstanceId, entityPrefabs);
                        AddEntitySkinPrefab(entityInstanceId, !isPlayerDefender, null, skinPrefabs);

                        //get the extra prefabs from the skills that spawn new entities
                        List<string> entityCodeNamesSpawnedFromAnotherEntity_2 = new List<string>();
                        AddEntitySkillPrefabs(entityInstanceId, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity_2);
                        foreach (var spawnedCodeName in entityCodeNamesSpawnedFromAnotherEntity_2)
                        {
                            AddEntityPrefab(spawnedCodeName, entityPrefabs);
                            AddEntitySkinPrefab(spawnedCodeName, true, null, skinPrefabs);
                            AddEntitySkinPrefab(spawnedCodeName, false, null, skinPrefabs);
                            //here the ID is irrelevant, just need to continue adding new entity prefabs
                            List<string> noSpawnedEntities = null;
                            AddEntitySkillPrefabs(spawnedCodeName, skillPrefabs, ref noSpawnedEntities);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to load skin for: " + entity.CodeName + "\nException: " + e);
        }
    }

    /// <summary>
    /// Adds the prefab, skin and skills of the dragon's stage at the given offset, plus one level
    /// of spawned entities. Its skins use the non-enemy variant. It returns the stage's init data,
    /// or null when there is no dragon or no such stage.
    /// </summary>
    private static DragonInitData AddDragonPrefabs(
        UserDragon dragon,
        List<string> entityPrefabs,
        List<string> skinPrefabs,
        List<string> skillPrefabs,
        int dragonStageOffset //when looking for the next dragon to be loaded, we use this to find dragons >1 evolve steps away for FTUE purpouses
    )
    {
        if (dragon == null) return null;
        
        DragonInitData dragonInit = null;
        dragonInit = dragon.GetNextStageInitData(dragonStageOffset);
        if (dragonInit == null) return null;

        AddEntityPrefab(dragonInit.entityCodeName, entityPrefabs);
        // Fresh settings are passed, so the skin follows their default level rather than the
        // user's.
        AddEntitySkinPrefab(dragonInit.entityCodeName, false, new EntitySettings(), skinPrefabs);

        List<string> entityCodeNamesSpawnedFromAnotherEntity = new List<string>();
        AddEntitySkillPrefabs(dragonInit.entityCodeName, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntity);
        //get the extra prefabs from the skills that spawn new entities
        foreach (var entityCodeName in entityCodeNamesSpawnedFromAnotherEntity)
        {
            AddEntityPrefab(entityCodeName, entityPrefabs);
            AddEntitySkinPrefab(entityCodeName, false, null, skinPrefabs);
            //here the ID is irrelevant, just need to continue adding new entity prefabs
            List<string> noSpawnedEntities = null;
            AddEntitySkillPrefabs(entityCodeName, skillPrefabs, ref noSpawnedEntities);
        }

        // The previous stage is also added only when the FTUE manager is ready, the PvP unlock
        // reward can trigger and a forced-evolve flag is stored as nonzero.
        if (FTUEEventsManager.instance && FTUEEventsManager.instance.IsInit && FTUEEventsManager.instance.CanTriggerEvent(FTUEEventType.PVPUnlockReward, true) &&
                PlayerPrefsManager.HasKey("wasForcedDragonEvolvePrefsKey") &&
                PlayerPrefsManager.GetInt("wasForcedDragonEvolvePrefsKey") != 0)
        {
            var dragonInitDataPrevious = dragon.GetPreviousStageInitData(1);
            // In that case a missing previous stage returns null even though the next stage's
            // assets are already in the lists.
            if (dragonInitDataPrevious == null) return null;

            AddEntityPrefab(dragonInitDataPrevious.entityCodeName, entityPrefabs);
            AddEntitySkinPrefab(dragonInitDataPrevious.entityCodeName, false, new EntitySettings(), skinPrefabs);

            List<string> entityCodeNamesSpawnedFromAnotherEntityPrevious = new List<string>();
            // The previous stage's spawned-entity names are collected here, but this method does
            // not add them.
            AddEntitySkillPrefabs(dragonInitDataPrevious.entityCodeName, skillPrefabs, ref entityCodeNamesSpawnedFromAnotherEntityPrevious);
        }

        return dragonInit;
    }

    /// <summary>
    /// Adds the unit's package to the entity list and returns its init data. Unknown code names are
    /// logged and return null, which callers use to stop early.
    /// </summary>
    private static Core.InitData.EntityInitData AddEntityPrefab(
        string cardCodeName,
        List<string> entityPrefabs
    )
    {
        //buff entities might not appear here, because they don't have gameobject prefabs
        Core.InitData.EntityInitData entityInitData = InitDataManager.instance.GetUnitData(cardCodeName);
        if (entityInitData == null)
        {
            Debug.LogError("entityInitData is null for card " + cardCodeName);
            return null;
        }

        AddToEntityPrefabList(entityPrefabs, entityInitData.packageName);
        return entityInitData;
    }

    /// <summary>
    /// A linear Contains check keeps each package name in the list once, in the order it was first
    /// added.
    /// </summary>
    private static void AddToEntityPrefabList(List<string> entityPrefabs, string entityPackageName)
    {
        if (entityPrefabs.Contains(entityPackageName)) return;

        entityPrefabs.Add(entityPackageName);
    }

    /// <summary>
    /// Picks one skin and returns the unit data. With no skin list it uses the package name. With
    /// settings it uses skinNames[level - 1], so levels count from 1 and level 3 picks
    /// skinNames[2]. Without settings it uses the first skin.
    /// </summary>
    private static Core.InitData.EntityInitData AddEntitySkinPrefab(
        string codeName,
        bool isEnemy,
        Core.Settings.EntitySettings settings,
        List<string> skinPrefabs
    )
    {
        var dragon = User.LocalUser.GetCurrentDragon();
        
        //buff entities might not appear here, because they don't have gameobject prefabs
        var entityInitData = InitDataManager.instance.GetUnitData(codeName);

        if (entityInitData.skinNames == null || entityInitData.skinNames.Count == 0)
        {
            // Enemy variants are added only when the caller asks for them and the entity's data
            // says it uses an enemy skin.
            AddToSkinPrefabList(skinPrefabs, entityInitData.packageName, isEnemy && IsUsingEnemySkin(entityInitData));
        }
        else if (settings != null)
        {
            AddToSkinPrefabList(skinPrefabs, entityInitData.skinNames[settings.level - 1], isEnemy && IsUsingEnemySkin(entityInitData));
        }
        else
        {
            AddToSkinPrefabList(skinPrefabs, entityInitData.skinNames[0], isEnemy && IsUsingEnemySkin(entityInitData));
        }
    
        return entityInitData;
    }
    
    private static bool IsUsingEnemySkin(Core.InitData.EntityInitData entityInitData)
    {
        return entityInitData.usesEnemySkin;
    }

    /// <summary>
    /// The Enemy suffix is added before the duplicate check, so "Archer" and "ArcherEnemy" are kept
    /// as separate entries.
    /// </summary>
    private static void AddToSkinPrefabList(List<string> skinPrefabs, string skinPackageName, bool isEnemy)
    {
        if (isEnemy)
        {
            skinPackageName += "Enemy";
        }

        if (skinPrefabs.Contains(skinPackageName)) return;

        skinPrefabs.Add(skinPackageName);
    }

    /// <summary>
    /// Adds the entity's spawn skill, its own skills and its faction skills. When the list is
    /// non-null, it also adds the entity named by each skill's first EntityId input. A null list
    /// means the caller does not want spawned entities collected. Names may repeat in that list,
    /// but the Add helpers drop repeated prefabs later.
    /// </summary>
    private static Core.InitData.EntityInitData AddEntitySkillPrefabs(string codeName, List<string> skillPrefabs,
            ref List<string> entityCodeNamesSpawnedFromAnotherEntity)
    {
        //buff entities might not appear here, because they don't have gameobject prefabs
        var entityInitData = InitDataManager.instance.GetUnitData(codeName);

        // The spawn skill is found by naming convention: Spawn followed by the entity's code name.
        // When no such skill is found, nothing is added.
        var spawnSkillInitData = InitDataManager.instance.GetSkillData("Spawn" + entityInitData.entityCodeName, false);
        if (spawnSkillInitData != null)
        {
            AddToSkillPrefabList(skillPrefabs, spawnSkillInitData.packageName);
        }

        foreach (var skillCodeName in entityInitData.skillsCodeNames)
        {
            var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
            // A missing skill is logged and skipped so that the remaining skills still load.
            if (skillInitData == null)
            {
                Debug.LogError("Missing skillInitData: " + skillCodeName);
                continue;
            }

            if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab

            AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

            //also useful for adding assets from skills that create new entities
            string entityInstanceId;
            if (entityCodeNamesSpawnedFromAnotherEntity != null && skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
            {
                entityCodeNamesSpawnedFromAnotherEntity.Add(entityInstanceId);
            }
        }

        // Bosses and heroes skip faction skills. Other entities add the skills of the first
        // faction info whose source matches their faction.
        if (!entityInitData.entityCategories.Contains(EntityCategory.Boss) && !entityInitData.entityCategories.Contains(EntityCategory.Hero))
        {
            var entityFractionInfo = InitDataManager.instance.FractionInfos.Find(x => x.source == entityInitData.fraction);
            if (entityFractionInfo != null && entityFractionInfo.fractionSkillCodeNames.Count > 0)
            {
                foreach (var skillCodeName in entityFractionInfo.fractionSkillCodeNames)
                {
                    var skillInitData = InitDataManager.instance.GetSkillData(skillCodeName);
                    if (skillInitData.category == SkillCategory.None) continue; //buff skills do not have prefab

                    AddToSkillPrefabList(skillPrefabs, skillInitData.packageName);

                    //also useful for adding assets from skills that create new entities
                    string entityInstanceId;
                    if (entityCodeNamesSpawnedFromAnotherEntity != null && skillInitData.TryGetScriptableVal(SkillInputType.EntityId, 0, out entityInstanceId))
                    {
                        entityCodeNamesSpawnedFromAnotherEntity.Add(entityInstanceId);
                    }
                }
            }
        }

        return entityInitData;
    }
    
    private static void AddToSkillPrefabList(List<string> skillPrefabs, string skillPackageName)
    {
        if (skillPrefabs.Contains(skillPackageName)) return;

        skillPrefabs.Add(skillPackageName);
    }

    /// <summary>
    /// When the stored build revision differs from the current one, the asset cache is cleared. The
    /// new revision is then saved so the cache is cleared only once per update.
    /// </summary>
    protected void Start()
    {
        // Clean the cache if the user updates the game
        string lastBuildRevision = PlayerPrefsManager.GetString("LastBuildRevisionForResources", string.Empty);
        if (lastBuildRevision != VersionManager.VersionInfo.buildRevision)
        {
            // On first run the stored revision is empty. Nothing is cleared then, and only the
            // revision is saved.
            if (StringExtensions.IsNotNullOrEmpty(lastBuildRevision))
            {
                Debug.Log("Clean cache because of revisions difference");
                Caching.CleanCache();
            }

            PlayerPrefsManager.SetString("LastBuildRevisionForResources", VersionManager.VersionInfo.buildRevision);
            PlayerPrefsManager.Save();
        }

        // If the user is already logged in, the handler runs at once. Otherwise it waits for the
        // login event.
        if (BackendServices.instance.IsLoggedIn)
        {
            OnLoginSuccess();
        }
        else
        {
            BackendServices.instance.onLoginSuccess += OnLoginSuccess;
        }
    }

    /// <summary>
    /// Card-book updates can be followed only once a local user exists, which is why this runs
    /// after login.
    /// </summary>
    void OnLoginSuccess()
    {
        User.LocalUser.onGameCardAddedToCardBook += this.OnGameCardAddedToCardBook;
    }

    void OnDestroy()
    {
        // Both singletons are null-checked because either may already be gone when this object is
        // destroyed.
        if(BackendServices.instance != null)
        {
            BackendServices.instance.onLoginSuccess -= OnLoginSuccess;
        }

        if(User.LocalUser != null)
        {
            User.LocalUser.onGameCardAddedToCardBook -= this.OnGameCardAddedToCardBook;
        }
    }

    void OnGameCardAddedToCardBook(string cardCodeName)
    {
        //When a new card is added to the beginning of the match, we need to preload its assets, to avoid errors during the match
        if(AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            // Only bundle mode during gameplay needs this, since outside it the full asset list is
            // built when the match loads.
            if (GameStateManager.Current.Type == GameStateType.PlayingGameplay)
            {
                LoadCard(cardCodeName);
            }
        }
    }

    /// <summary>
    /// Called from OnLevelWasLoaded once the map scene is in.
    /// </summary>
    void LoadResources()
    {
        StartCoroutine(LoadResources_Coroutine());
    }

    /// <summary>
    /// Waits one frame at a time until the asset pool is ready. In bundle mode it then builds the
    /// asset list with instance counts, preloads the assets, then their instances, and only then
    /// starts gameplay. Without bundles it starts gameplay straight away.
    /// </summary>
    IEnumerator LoadResources_Coroutine()
    {
        //wait until asset pool is loaded
        while (!AssetPool.IsReady)
        {
            yield return null;
        }

        if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
        {
            // A fresh dictionary per run keeps counts from an earlier match from carrying over.
            assetsToPreload = new Dictionary<AssetKey, int>();
            var gameAssets = GetGameAssets(this.GameSetup, this.PlayerDefendSettings, this.PlayerAttackSettings);

            //populate assets to preload
            foreach (AssetKey asset in gameAssets)
            {
                // The asset name is looked up as a unit code name. Names that do not resolve, such
                // as most skin and skill packages, take the else branch and get one instance.
                var entityInitData = InitDataManager.instance.GetUnitData(asset.Name, false); 
                if (entityInitData != null)
                {
                    // Attacker units and units with no class get two instances, or one when the
                    // code name contains MainBase. Other units get three, unless their data type
                    // is exactly dragon, boss or hero, which get one.
                    if (entityInitData.ClassType == EntityClassType.Attacker || entityInitData.ClassType == Core.Enums.EntityClassType.None)
                    {
                        if (entityInitData.entityCodeName.Contains("MainBase"))
                        {
                            assetsToPreload.Add(asset, 1);
                        }
                        else
                        {
                            assetsToPreload.Add(asset, 2);
                        }
                    }
                    else if (entityInitData.GetType() == typeof(DragonInitData) || entityInitData.GetType() == typeof(Core.InitData.BossInitData) || entityInitData.GetType() == typeof(Core.InitData.HeroInitData))
                    {
                        assetsToPreload.Add(asset, 1);
                    }
                    else
                    {
                        assetsToPreload.Add(asset, 3);
                    }
                }
                else
                {
                    assetsToPreload.Add(asset, 1);
                }
            }

            if (onPreloadAssets != null)
            {
                onPreloadAssets(assetsToPreload.Keys.Count);
            }

            // OnFinishedAssetsLoading continues the chain once every asset has loaded.
            AssetPreloadManager.instance.PreloadAssets<GameObject>(assetsToPreload.Keys.ToArray(), this.OnFinishedAssetsLoading);
        }
        else
        {
            GameManager.instance.InitGameplay();
        }
    }

    /// <summary>
    /// Reports the number of entries in assetsToPreload and then preloads that many sets of
    /// instances. Any exception is logged, and the instance preload callback is then not
    /// registered, so InitGameplay is not reached on this path.
    /// </summary>
    void OnFinishedAssetsLoading()
    {
        try
        {
            if (onPreloadInstancesAfterFinishedAssetsLoading != null)
            {
                var count = 0;
                for (int i = 0; i < assetsToPreload.Values.Count; i++)
                {
                    count++;
                }
                onPreloadInstancesAfterFinishedAssetsLoading(count);
            }
            // Dictionary Keys and Values enumerate in the same order, so each key lines up with
            // its instance count.
            AssetPreloadManager.instance.PreloadInstances(assetsToPreload.Keys.ToArray(), assetsToPreload.Values.ToArray(), this.OnFinishedInstancesLoading, AssetPreloadManager.PreloadPriority.Normal);
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// The last step of the bundle loading chain.
    /// </summary>
    void OnFinishedInstancesLoading()
    {
        GameManager.instance.InitGameplay();
    }

    /// <summary>
    /// The map prefab is loaded under the map's name as a MapScenePrefab asset and kept so
    /// UnloadMap can destroy it.
    /// </summary>
    void LoadMapPrefab()
    {
        mapObject = Instantiate(AssetPool.Load<GameObject>(MapName, AssetType.MapScenePrefab));
    }

    /// <summary>
    /// A Unity scene-load callback; the level index is not used.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        // Only loading the current map scene triggers setup, so additive scenes such as the hall
        // are ignored: the scene loaded last is checked, since the hall loaded beside the map
        // leaves the map the active scene (mended: the active scene's name was checked).
        if (SceneManager.GetSceneAt(SceneManager.sceneCount - 1).name == MapName)
        {
            // Starts the loading screen's third part, clears null entries from the entity pool,
            // adds the map prefab in bundle mode, and then starts resource loading.
            LoadingScreen.instance.TryToGoToThirdLoadingPart();
            StaticSingleton<EntityFactory>.Instance.PoolNullRemove();
            if (AssetPool.instance.SupplyType == AssetSupplyType.Bundles)
            {
                LoadMapPrefab();
            }

            LoadingScreen.instance.AddSomeProgressDuringThirdPart();
            // Called last so that the map prefab exists before assets are gathered.
            LoadResources();
        }
    }

    /// <summary>
    /// Preloads assets for a single card during a match. Only MainBase and Building cards with a
    /// target add anything. The target gets its prefab, non-enemy skin and skills, without
    /// spawned-entity expansion.
    /// </summary>
    void LoadCard(string cardCodeName)
    {
        List<string> entityPrefabs = new List<string>();
        List<string> skinPrefabs = new List<string>();
        List<string> skillPrefabs = new List<string>();
        List<AssetKey> assetList = new List<AssetKey>();

        var gameCard = InitDataManager.instance.FindGameCard(cardCodeName);
        // Unknown cards return before anything is logged or preloaded.
        if (gameCard == null)
        {
            return;
        }

        if (gameCard.category == Core.Enums.CardCategory.MainBase
            || gameCard.category == Core.Enums.CardCategory.Building)
        {
            if (StringExtensions.IsNotNullOrEmpty(gameCard.targetCodeName))
            {
                AddEntityPrefab(gameCard.targetCodeName, entityPrefabs);
                AddEntitySkinPrefab(gameCard.targetCodeName, false, null, skinPrefabs);
                List<string> noSpawnedEntities = null;
                AddEntitySkillPrefabs(gameCard.targetCodeName, skillPrefabs, ref noSpawnedEntities);
            }
        }

        foreach (var entityPrefab in entityPrefabs)
        {
            assetList.Add(new AssetKey(entityPrefab, AssetType.EntityPrefab));
        }

        foreach (var skinPrefab in skinPrefabs)
        {
            assetList.Add(new AssetKey(skinPrefab, AssetType.SkinPrefab));
        }

        foreach (var skillPrefab in skillPrefabs)
        {
            assetList.Add(new AssetKey(skillPrefab, AssetType.SkillPrefab));
        }

        Debug.Log("Preloading assets for card: " + cardCodeName);

        // No callback and no instance preload are requested, so nothing is told when loading ends.
        // Other card categories reach this call with an empty array.
        AssetPreloadManager.instance.PreloadAssets<GameObject>(assetList.ToArray(), null);
    }
}
