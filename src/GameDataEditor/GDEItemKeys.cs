/*
 * Holds the string keys of game data records as public static fields of one class, grouped by a
 * leading word in each field name such as Arenas, UserChests, Skills, Units or ShopItems. Each
 * field name is the group word, an underscore and the key, and the field's value is the key text
 * alone. The class has no methods and no instance state. Every value comes from its own literal in
 * a static field initializer, which runs before any field is first read. No initializer refers to
 * another field, so the order of declaration has no effect on any value.
 */
namespace GameDataEditor
{
    /// <summary>
    /// The class is not static, so it can be instantiated, but an instance carries no members; all
    /// use goes through the type name. The fields are static but neither const nor readonly. Any
    /// code with access can assign a new string to one, and every later reader in the program then
    /// gets that string instead of the literal written here. Because the fields are not const,
    /// callers read the current field value at run time; the text is not copied into their compiled
    /// code.
    /// </summary>
    public class GDEItemKeys
    {
        /// <summary>
        /// Arenas group: eight keys, "Arena1" to "Arena8", each the word "Arena" followed by the
        /// number. The same text starts the arena chest keys in UserChests, where "Arena3" plus
        /// "_r" is "Arena3_r". That is only a spelling match: no field here is built from another,
        /// so editing one group's value leaves the other group's strings unchanged.
        /// </summary>
        public static string Arenas_Arena1 = "Arena1";
        public static string Arenas_Arena2 = "Arena2";
        public static string Arenas_Arena3 = "Arena3";
        public static string Arenas_Arena4 = "Arena4";
        public static string Arenas_Arena5 = "Arena5";
        public static string Arenas_Arena6 = "Arena6";
        public static string Arenas_Arena7 = "Arena7";
        public static string Arenas_Arena8 = "Arena8";
        /// <summary>
        /// BaseUnlocks group: ten keys, each "BU_" followed by the StaticBuildings main base key of
        /// the same number. For example, "BU_" plus "MainBase4" gives "BU_MainBase4". Both runs go
        /// from 1 to 10, so each unlock key has a building key with the same digits. The link
        /// exists only in the spelling, so changing "MainBase4" does not change "BU_MainBase4".
        /// </summary>
        public static string BaseUnlocks_BU_MainBase1 = "BU_MainBase1";
        public static string BaseUnlocks_BU_MainBase2 = "BU_MainBase2";
        public static string BaseUnlocks_BU_MainBase3 = "BU_MainBase3";
        public static string BaseUnlocks_BU_MainBase4 = "BU_MainBase4";
        public static string BaseUnlocks_BU_MainBase5 = "BU_MainBase5";
        public static string BaseUnlocks_BU_MainBase6 = "BU_MainBase6";
        public static string BaseUnlocks_BU_MainBase7 = "BU_MainBase7";
        public static string BaseUnlocks_BU_MainBase8 = "BU_MainBase8";
        public static string BaseUnlocks_BU_MainBase9 = "BU_MainBase9";
        public static string BaseUnlocks_BU_MainBase10 = "BU_MainBase10";
        /// <summary>
        /// CampaignSettings group: twenty-two keys numbered 1 to 22 without gaps, each
        /// "CampaignAttack" plus the number. Sorting these strings as text does not give numeric
        /// order. Ordinal comparison puts "CampaignAttack1" first, then "CampaignAttack10" through
        /// "CampaignAttack19", then "CampaignAttack2" followed by "CampaignAttack20" to
        /// "CampaignAttack22", and only then "CampaignAttack3".
        /// </summary>
        public static string CampaignSettings_CampaignAttack1 = "CampaignAttack1";
        public static string CampaignSettings_CampaignAttack2 = "CampaignAttack2";
        public static string CampaignSettings_CampaignAttack3 = "CampaignAttack3";
        public static string CampaignSettings_CampaignAttack4 = "CampaignAttack4";
        public static string CampaignSettings_CampaignAttack5 = "CampaignAttack5";
        public static string CampaignSettings_CampaignAttack6 = "CampaignAttack6";
        public static string CampaignSettings_CampaignAttack7 = "CampaignAttack7";
        public static string CampaignSettings_CampaignAttack8 = "CampaignAttack8";
        public static string CampaignSettings_CampaignAttack9 = "CampaignAttack9";
        public static string CampaignSettings_CampaignAttack10 = "CampaignAttack10";
        public static string CampaignSettings_CampaignAttack11 = "CampaignAttack11";
        public static string CampaignSettings_CampaignAttack12 = "CampaignAttack12";
        public static string CampaignSettings_CampaignAttack13 = "CampaignAttack13";
        public static string CampaignSettings_CampaignAttack14 = "CampaignAttack14";
        public static string CampaignSettings_CampaignAttack15 = "CampaignAttack15";
        public static string CampaignSettings_CampaignAttack16 = "CampaignAttack16";
        public static string CampaignSettings_CampaignAttack17 = "CampaignAttack17";
        public static string CampaignSettings_CampaignAttack18 = "CampaignAttack18";
        public static string CampaignSettings_CampaignAttack19 = "CampaignAttack19";
        public static string CampaignSettings_CampaignAttack20 = "CampaignAttack20";
        public static string CampaignSettings_CampaignAttack21 = "CampaignAttack21";
        public static string CampaignSettings_CampaignAttack22 = "CampaignAttack22";
        /// <summary>
        /// UserChests opens with four shop chest keys. Each has a ShopItems key that is the same
        /// text with "Item" inserted after "Shop": "ShopChest_e" and "ShopItemChest_e",
        /// "ShopChestAllTypes_m" and "ShopItemChestAllTypes_m". The letters e, l and m after the
        /// underscore are also among the seven suffixes used by the arena chest keys that follow.
        /// </summary>
        public static string UserChests_ShopChest_e = "ShopChest_e";
        public static string UserChests_ShopChest_l = "ShopChest_l";
        public static string UserChests_ShopChest_m = "ShopChest_m";
        public static string UserChests_ShopChestAllTypes_m = "ShopChestAllTypes_m";
		/// <summary>
		/// Arena chests: each of the eight arenas has seven keys, written as the arena key, an
		/// underscore and one of the lowercase suffixes c, n, u, r, e, l, m, always listed in that
		/// order. That makes 56 keys; arena 5 with suffix u, for instance, is "Arena5_u". A string
		/// joined from an arena number and a letter matches a key here only if the number is 1 to 8
		/// and the letter is one of these seven lowercase ones. "Arena5_U" or "Arena9_c" is not
		/// defined.
		/// </summary>
		public static string UserChests_Arena1_c = "Arena1_c";
        public static string UserChests_Arena1_n = "Arena1_n";
        public static string UserChests_Arena1_u = "Arena1_u";
        public static string UserChests_Arena1_r = "Arena1_r";
        public static string UserChests_Arena1_e = "Arena1_e";
        public static string UserChests_Arena1_l = "Arena1_l";
        public static string UserChests_Arena1_m = "Arena1_m";
        public static string UserChests_Arena2_c = "Arena2_c";
        public static string UserChests_Arena2_n = "Arena2_n";
        public static string UserChests_Arena2_u = "Arena2_u";
        public static string UserChests_Arena2_r = "Arena2_r";
        public static string UserChests_Arena2_e = "Arena2_e";
        public static string UserChests_Arena2_l = "Arena2_l";
        public static string UserChests_Arena2_m = "Arena2_m";
        public static string UserChests_Arena3_c = "Arena3_c";
        public static string UserChests_Arena3_n = "Arena3_n";
        public static string UserChests_Arena3_u = "Arena3_u";
        public static string UserChests_Arena3_r = "Arena3_r";
        public static string UserChests_Arena3_e = "Arena3_e";
        public static string UserChests_Arena3_l = "Arena3_l";
        public static string UserChests_Arena3_m = "Arena3_m";
        public static string UserChests_Arena4_c = "Arena4_c";
        public static string UserChests_Arena4_n = "Arena4_n";
        public static string UserChests_Arena4_u = "Arena4_u";
        public static string UserChests_Arena4_r = "Arena4_r";
        public static string UserChests_Arena4_e = "Arena4_e";
        public static string UserChests_Arena4_l = "Arena4_l";
        public static string UserChests_Arena4_m = "Arena4_m";
        public static string UserChests_Arena5_c = "Arena5_c";
        public static string UserChests_Arena5_n = "Arena5_n";
        public static string UserChests_Arena5_u = "Arena5_u";
        public static string UserChests_Arena5_r = "Arena5_r";
        public static string UserChests_Arena5_e = "Arena5_e";
        public static string UserChests_Arena5_l = "Arena5_l";
        public static string UserChests_Arena5_m = "Arena5_m";
        public static string UserChests_Arena6_c = "Arena6_c";
        public static string UserChests_Arena6_n = "Arena6_n";
        public static string UserChests_Arena6_u = "Arena6_u";
        public static string UserChests_Arena6_r = "Arena6_r";
        public static string UserChests_Arena6_e = "Arena6_e";
        public static string UserChests_Arena6_l = "Arena6_l";
        public static string UserChests_Arena6_m = "Arena6_m";
        public static string UserChests_Arena7_c = "Arena7_c";
        public static string UserChests_Arena7_n = "Arena7_n";
        public static string UserChests_Arena7_u = "Arena7_u";
        public static string UserChests_Arena7_r = "Arena7_r";
        public static string UserChests_Arena7_e = "Arena7_e";
        public static string UserChests_Arena7_l = "Arena7_l";
        public static string UserChests_Arena7_m = "Arena7_m";
        public static string UserChests_Arena8_c = "Arena8_c";
        public static string UserChests_Arena8_n = "Arena8_n";
        public static string UserChests_Arena8_u = "Arena8_u";
        public static string UserChests_Arena8_r = "Arena8_r";
        public static string UserChests_Arena8_e = "Arena8_e";
        public static string UserChests_Arena8_l = "Arena8_l";
        public static string UserChests_Arena8_m = "Arena8_m";
        /// <summary>
        /// Star chest keys: one per arena, the arena key followed by "_Star", so "Arena7" becomes
        /// "Arena7_Star". Unlike the one-letter suffixes above, the suffix is a whole capitalized
        /// word. A string built from the arena key and the text "_star" in lowercase would not
        /// equal any key here under case-sensitive comparison.
        /// </summary>
        public static string UserChests_Arena1_Star = "Arena1_Star";
        public static string UserChests_Arena2_Star = "Arena2_Star";
        public static string UserChests_Arena3_Star = "Arena3_Star";
        public static string UserChests_Arena4_Star = "Arena4_Star";
        public static string UserChests_Arena5_Star = "Arena5_Star";
        public static string UserChests_Arena6_Star = "Arena6_Star";
        public static string UserChests_Arena7_Star = "Arena7_Star";
        public static string UserChests_Arena8_Star = "Arena8_Star";
        /// <summary>
        /// Two reward chests close the UserChests group, which holds 70 keys: 4 shop chests, 56
        /// arena chests, 8 star chests and these 2. These two follow neither the arena pattern nor
        /// the shop pattern. No other value here can produce them.
        /// </summary>
        public static string UserChests_Reward_Invite_Level = "Reward_Invite_Level";
        public static string UserChests_Reward_DragonFeed = "Reward_DragonFeed";
        /// <summary>
        /// UserChestWorkers group: a single key, "GoblinWorker". It differs from the
        /// ShopWorkersProgress keys near the end, "WorkerPurchase1" and "WorkerPurchase2". No text
        /// is shared between them apart from the word "Worker".
        /// </summary>
        public static string UserChestWorkers_GoblinWorker = "GoblinWorker";
        /// <summary>
        /// InventoryItems group: forty keys for ten elements, in this order: Water, Magic, Fire,
        /// Forest, Wolf, Bear, Lizard, Shadow, Ice, Air. Each element has a Ring, Robe, Wand and
        /// Amulet key in that order, and the trailing number keeps counting across elements instead
        /// of restarting. For the element at position n, Ring is 4n-3, Robe 4n-2, Wand 4n-1 and
        /// Amulet 4n. Fire is third, so its keys run from "RingFire_9" to "AmuletFire_12". Air is
        /// tenth and ends at "AmuletAir_40". A key without its number, such as "RingFire", is not
        /// defined.
        /// </summary>
        public static string InventoryItems_RingWater_1 = "RingWater_1";
        public static string InventoryItems_RobeWater_2 = "RobeWater_2";
        public static string InventoryItems_WandWater_3 = "WandWater_3";
        public static string InventoryItems_AmuletWater_4 = "AmuletWater_4";
        public static string InventoryItems_RingMagic_5 = "RingMagic_5";
        public static string InventoryItems_RobeMagic_6 = "RobeMagic_6";
        public static string InventoryItems_WandMagic_7 = "WandMagic_7";
        public static string InventoryItems_AmuletMagic_8 = "AmuletMagic_8";
        public static string InventoryItems_RingFire_9 = "RingFire_9";
        public static string InventoryItems_RobeFire_10 = "RobeFire_10";
        public static string InventoryItems_WandFire_11 = "WandFire_11";
        public static string InventoryItems_AmuletFire_12 = "AmuletFire_12";
        public static string InventoryItems_RingForest_13 = "RingForest_13";
        public static string InventoryItems_RobeForest_14 = "RobeForest_14";
        public static string InventoryItems_WandForest_15 = "WandForest_15";
        public static string InventoryItems_AmuletForest_16 = "AmuletForest_16";
        public static string InventoryItems_RingWolf_17 = "RingWolf_17";
        public static string InventoryItems_RobeWolf_18 = "RobeWolf_18";
        public static string InventoryItems_WandWolf_19 = "WandWolf_19";
        public static string InventoryItems_AmuletWolf_20 = "AmuletWolf_20";
        public static string InventoryItems_RingBear_21 = "RingBear_21";
        public static string InventoryItems_RobeBear_22 = "RobeBear_22";
        public static string InventoryItems_WandBear_23 = "WandBear_23";
        public static string InventoryItems_AmuletBear_24 = "AmuletBear_24";
        public static string InventoryItems_RingLizard_25 = "RingLizard_25";
        public static string InventoryItems_RobeLizard_26 = "RobeLizard_26";
        public static string InventoryItems_WandLizard_27 = "WandLizard_27";
        public static string InventoryItems_AmuletLizard_28 = "AmuletLizard_28";
        public static string InventoryItems_RingShadow_29 = "RingShadow_29";
        public static string InventoryItems_RobeShadow_30 = "RobeShadow_30";
        public static string InventoryItems_WandShadow_31 = "WandShadow_31";
        public static string InventoryItems_AmuletShadow_32 = "AmuletShadow_32";
        public static string InventoryItems_RingIce_33 = "RingIce_33";
        public static string InventoryItems_RobeIce_34 = "RobeIce_34";
        public static string InventoryItems_WandIce_35 = "WandIce_35";
        public static string InventoryItems_AmuletIce_36 = "AmuletIce_36";
        public static string InventoryItems_RingAir_37 = "RingAir_37";
        public static string InventoryItems_RobeAir_38 = "RobeAir_38";
        public static string InventoryItems_WandAir_39 = "WandAir_39";
        public static string InventoryItems_AmuletAir_40 = "AmuletAir_40";
        /// <summary>
        /// PlayerLevels group: thirty keys, "Player1" to "Player30", with no gaps. The level number
        /// is part of the text, not a separate value. An integer level matches a key here only when
        /// it is 1 to 30 and is written without padding, so 0, 31 or "Player01" has no key.
        /// </summary>
        public static string PlayerLevels_Player1 = "Player1";
        public static string PlayerLevels_Player2 = "Player2";
        public static string PlayerLevels_Player3 = "Player3";
        public static string PlayerLevels_Player4 = "Player4";
        public static string PlayerLevels_Player5 = "Player5";
        public static string PlayerLevels_Player6 = "Player6";
        public static string PlayerLevels_Player7 = "Player7";
        public static string PlayerLevels_Player8 = "Player8";
        public static string PlayerLevels_Player9 = "Player9";
        public static string PlayerLevels_Player10 = "Player10";
        public static string PlayerLevels_Player11 = "Player11";
        public static string PlayerLevels_Player12 = "Player12";
        public static string PlayerLevels_Player13 = "Player13";
        public static string PlayerLevels_Player14 = "Player14";
        public static string PlayerLevels_Player15 = "Player15";
        public static string PlayerLevels_Player16 = "Player16";
        public static string PlayerLevels_Player17 = "Player17";
        public static string PlayerLevels_Player18 = "Player18";
        public static string PlayerLevels_Player19 = "Player19";
        public static string PlayerLevels_Player20 = "Player20";
        public static string PlayerLevels_Player21 = "Player21";
        public static string PlayerLevels_Player22 = "Player22";
        public static string PlayerLevels_Player23 = "Player23";
        public static string PlayerLevels_Player24 = "Player24";
        public static string PlayerLevels_Player25 = "Player25";
        public static string PlayerLevels_Player26 = "Player26";
        public static string PlayerLevels_Player27 = "Player27";
        public static string PlayerLevels_Player28 = "Player28";
        public static string PlayerLevels_Player29 = "Player29";
        public static string PlayerLevels_Player30 = "Player30";
        /// <summary>
        /// Heroes group: six hero keys. Appending "_1" to a hero key gives a ShopItems key for only
        /// three of them: "HeroLich", "HeroElfQueen" and "HeroGoblinPrincess". The other three shop
        /// keys are shorter: "HeroShaman_1", "HeroDruid_1" and "HeroFemaleVampire_1". For example,
        /// "HeroGoblinShaman" plus "_1" is a string defined nowhere in this class.
        /// </summary>
        public static string Heroes_HeroLich = "HeroLich";
        public static string Heroes_HeroGoblinShaman = "HeroGoblinShaman";
        public static string Heroes_HeroForestDruid = "HeroForestDruid";
        public static string Heroes_HeroUndeadFemaleVampire = "HeroUndeadFemaleVampire";
        public static string Heroes_HeroElfQueen = "HeroElfQueen";
        public static string Heroes_HeroGoblinPrincess = "HeroGoblinPrincess";
        /// <summary>
        /// StaticBuildings group: twelve keys. Main bases 1 to 10 come first, each equal to its
        /// BaseUnlocks key without the "BU_" prefix. Then come "BaracksGoblins1" and "Wall1", which
        /// end in 1 although this group defines no 2 for them.
        /// </summary>
        public static string StaticBuildings_MainBase1 = "MainBase1";
        public static string StaticBuildings_MainBase2 = "MainBase2";
        public static string StaticBuildings_MainBase3 = "MainBase3";
        public static string StaticBuildings_MainBase4 = "MainBase4";
        public static string StaticBuildings_MainBase5 = "MainBase5";
        public static string StaticBuildings_MainBase6 = "MainBase6";
        public static string StaticBuildings_MainBase7 = "MainBase7";
        public static string StaticBuildings_MainBase8 = "MainBase8";
        public static string StaticBuildings_MainBase9 = "MainBase9";
        public static string StaticBuildings_MainBase10 = "MainBase10";
        public static string StaticBuildings_BaracksGoblins1 = "BaracksGoblins1";
        public static string StaticBuildings_Wall1 = "Wall1";
        /// <summary>
        /// Towers group: eight keys with no number suffix. Some of them begin a key in Skills, such
        /// as "FrostTower" in "FrostTowerShoot_1", "Mortar" in "MortarShoot_1" and "AntiAirTrap" in
        /// "AntiAirTrapShoot_c". The joining text varies, as "ExplosiveTrap" is followed by
        /// "ExplosionShoot_1". "SniperTower", "UndeadTower" and "DecoyTrap" begin no skill key at
        /// all. So one fixed suffix appended to a tower key does not yield its skill key.
        /// </summary>
        public static string Towers_UndeadTower = "UndeadTower";
        public static string Towers_SniperTower = "SniperTower";
        public static string Towers_Mortar = "Mortar";
        public static string Towers_AntiAirTrap = "AntiAirTrap";
        public static string Towers_DecoyTrap = "DecoyTrap";
        public static string Towers_AntiAirTurret = "AntiAirTurret";
        public static string Towers_FrostTower = "FrostTower";
        public static string Towers_ExplosiveTrap = "ExplosiveTrap";
        /// <summary>
        /// Skills group, first part: attack skills with a single key each. All of them end in "_1"
        /// except "AntiAirTrapShoot_c", whose suffix is the letter c. The stem "AntiAirTrapShoot"
        /// with any level number appended matches nothing here; "_c" is the only form defined for
        /// it.
        /// </summary>
        public static string Skills_KnifeThrow_1 = "KnifeThrow_1";
        public static string Skills_AntiAirTurretShoot_1 = "AntiAirTurretShoot_1";
        public static string Skills_ArrowShoot_1 = "ArrowShoot_1";
        public static string Skills_ElfQueenShoot_1 = "ElfQueenShoot_1";
        public static string Skills_GoblinPrincessShoot_1 = "GoblinPrincessShoot_1";
        public static string Skills_VampireShoot_1 = "VampireShoot_1";
        public static string Skills_ShamanShoot_1 = "ShamanShoot_1";
        public static string Skills_DruidShoot_1 = "DruidShoot_1";
        public static string Skills_AncestorsGhostShoot_1 = "AncestorsGhostShoot_1";
        public static string Skills_LichShoot_1 = "LichShoot_1";
        public static string Skills_SlingShoot_1 = "SlingShoot_1";
        public static string Skills_MeleeShoot_1 = "MeleeShoot_1";
        /// <summary>
        /// "OrcCyclon_1" starts with the Units key "Orc", and "AncestorsGhostShoot_1" above starts
        /// with "AncestorsGhost". These matches are textual only; the skill values are separate
        /// literals and do not change if the unit keys are edited.
        /// </summary>
        public static string Skills_OrcCyclon_1 = "OrcCyclon_1";
        public static string Skills_MeleeAoE_1 = "MeleeAoE_1";
        public static string Skills_DragonFlame_1 = "DragonFlame_1";
        public static string Skills_BossAoE_1 = "BossAoE_1";
        public static string Skills_ExplosiveTrapExplosionShoot_1 = "ExplosiveTrapExplosionShoot_1";
        public static string Skills_FrostTowerShoot_1 = "FrostTowerShoot_1";
        public static string Skills_MortarShoot_1 = "MortarShoot_1";
        public static string Skills_BalistaShoot_1 = "BalistaShoot_1";
        public static string Skills_AntiAirTrapShoot_c = "AntiAirTrapShoot_c";
        /// <summary>
        /// Leveled skills: from here on, most skills come in runs of eight keys, the stem plus "_1"
        /// through "_8". For example, "Freeze_" plus 6 gives "Freeze_6". Twenty such runs are
        /// defined, 160 keys in all. Three single keys also sit in this section:
        /// "MainBaseSpawnChampion_1", "Berserk_1" and "Charge_1". For those three, any level above
        /// 1 matches no key here.
        /// </summary>
        public static string Skills_MeteorShower_1 = "MeteorShower_1";
        public static string Skills_MeteorShower_2 = "MeteorShower_2";
        public static string Skills_MeteorShower_3 = "MeteorShower_3";
        public static string Skills_MeteorShower_4 = "MeteorShower_4";
        public static string Skills_MeteorShower_5 = "MeteorShower_5";
        public static string Skills_MeteorShower_6 = "MeteorShower_6";
        public static string Skills_MeteorShower_7 = "MeteorShower_7";
        public static string Skills_MeteorShower_8 = "MeteorShower_8";
        public static string Skills_AreaHeal_1 = "AreaHeal_1";
        public static string Skills_AreaHeal_2 = "AreaHeal_2";
        public static string Skills_AreaHeal_3 = "AreaHeal_3";
        public static string Skills_AreaHeal_4 = "AreaHeal_4";
        public static string Skills_AreaHeal_5 = "AreaHeal_5";
        public static string Skills_AreaHeal_6 = "AreaHeal_6";
        public static string Skills_AreaHeal_7 = "AreaHeal_7";
        public static string Skills_AreaHeal_8 = "AreaHeal_8";
        public static string Skills_LightingStorm_1 = "LightingStorm_1";
        public static string Skills_LightingStorm_2 = "LightingStorm_2";
        public static string Skills_LightingStorm_3 = "LightingStorm_3";
        public static string Skills_LightingStorm_4 = "LightingStorm_4";
        public static string Skills_LightingStorm_5 = "LightingStorm_5";
        public static string Skills_LightingStorm_6 = "LightingStorm_6";
        public static string Skills_LightingStorm_7 = "LightingStorm_7";
        public static string Skills_LightingStorm_8 = "LightingStorm_8";
        public static string Skills_MainBaseSpawnChampion_1 = "MainBaseSpawnChampion_1";
        /// <summary>
        /// "BaracksSpawnGoblins" keys share their opening word with the StaticBuildings key
        /// "BaracksGoblins1", but the stems differ: "Spawn" sits inside the skill name. Neither key
        /// can be built from the other by adding a suffix.
        /// </summary>
        public static string Skills_BaracksSpawnGoblins_1 = "BaracksSpawnGoblins_1";
        public static string Skills_BaracksSpawnGoblins_2 = "BaracksSpawnGoblins_2";
        public static string Skills_BaracksSpawnGoblins_3 = "BaracksSpawnGoblins_3";
        public static string Skills_BaracksSpawnGoblins_4 = "BaracksSpawnGoblins_4";
        public static string Skills_BaracksSpawnGoblins_5 = "BaracksSpawnGoblins_5";
        public static string Skills_BaracksSpawnGoblins_6 = "BaracksSpawnGoblins_6";
        public static string Skills_BaracksSpawnGoblins_7 = "BaracksSpawnGoblins_7";
        public static string Skills_BaracksSpawnGoblins_8 = "BaracksSpawnGoblins_8";
        /// <summary>
        /// "SpawnDecoy" runs from level 1 to 8, while Units defines only "Decoy1" and Towers only
        /// "DecoyTrap". The skill's level number and the digit in the unit key are separate texts;
        /// "SpawnDecoy_3" has no unit key with a 3.
        /// </summary>
        public static string Skills_SpawnDecoy_1 = "SpawnDecoy_1";
        public static string Skills_SpawnDecoy_2 = "SpawnDecoy_2";
        public static string Skills_SpawnDecoy_3 = "SpawnDecoy_3";
        public static string Skills_SpawnDecoy_4 = "SpawnDecoy_4";
        public static string Skills_SpawnDecoy_5 = "SpawnDecoy_5";
        public static string Skills_SpawnDecoy_6 = "SpawnDecoy_6";
        public static string Skills_SpawnDecoy_7 = "SpawnDecoy_7";
        public static string Skills_SpawnDecoy_8 = "SpawnDecoy_8";
        public static string Skills_Taunt_1 = "Taunt_1";
        public static string Skills_Taunt_2 = "Taunt_2";
        public static string Skills_Taunt_3 = "Taunt_3";
        public static string Skills_Taunt_4 = "Taunt_4";
        public static string Skills_Taunt_5 = "Taunt_5";
        public static string Skills_Taunt_6 = "Taunt_6";
        public static string Skills_Taunt_7 = "Taunt_7";
        public static string Skills_Taunt_8 = "Taunt_8";
        public static string Skills_Fear_1 = "Fear_1";
        public static string Skills_Fear_2 = "Fear_2";
        public static string Skills_Fear_3 = "Fear_3";
        public static string Skills_Fear_4 = "Fear_4";
        public static string Skills_Fear_5 = "Fear_5";
        public static string Skills_Fear_6 = "Fear_6";
        public static string Skills_Fear_7 = "Fear_7";
        public static string Skills_Fear_8 = "Fear_8";
        public static string Skills_MindControl_1 = "MindControl_1";
        public static string Skills_MindControl_2 = "MindControl_2";
        public static string Skills_MindControl_3 = "MindControl_3";
        public static string Skills_MindControl_4 = "MindControl_4";
        public static string Skills_MindControl_5 = "MindControl_5";
        public static string Skills_MindControl_6 = "MindControl_6";
        public static string Skills_MindControl_7 = "MindControl_7";
        public static string Skills_MindControl_8 = "MindControl_8";
        public static string Skills_Enpower_1 = "Enpower_1";
        public static string Skills_Enpower_2 = "Enpower_2";
        public static string Skills_Enpower_3 = "Enpower_3";
        public static string Skills_Enpower_4 = "Enpower_4";
        public static string Skills_Enpower_5 = "Enpower_5";
        public static string Skills_Enpower_6 = "Enpower_6";
        public static string Skills_Enpower_7 = "Enpower_7";
        public static string Skills_Enpower_8 = "Enpower_8";
        public static string Skills_Freeze_1 = "Freeze_1";
        public static string Skills_Freeze_2 = "Freeze_2";
        public static string Skills_Freeze_3 = "Freeze_3";
        public static string Skills_Freeze_4 = "Freeze_4";
        public static string Skills_Freeze_5 = "Freeze_5";
        public static string Skills_Freeze_6 = "Freeze_6";
        public static string Skills_Freeze_7 = "Freeze_7";
        public static string Skills_Freeze_8 = "Freeze_8";
        public static string Skills_Haste_1 = "Haste_1";
        public static string Skills_Haste_2 = "Haste_2";
        public static string Skills_Haste_3 = "Haste_3";
        public static string Skills_Haste_4 = "Haste_4";
        public static string Skills_Haste_5 = "Haste_5";
        public static string Skills_Haste_6 = "Haste_6";
        public static string Skills_Haste_7 = "Haste_7";
        public static string Skills_Haste_8 = "Haste_8";
        public static string Skills_Poison_1 = "Poison_1";
        public static string Skills_Poison_2 = "Poison_2";
        public static string Skills_Poison_3 = "Poison_3";
        public static string Skills_Poison_4 = "Poison_4";
        public static string Skills_Poison_5 = "Poison_5";
        public static string Skills_Poison_6 = "Poison_6";
        public static string Skills_Poison_7 = "Poison_7";
        public static string Skills_Poison_8 = "Poison_8";
        /// <summary>
        /// MagicBarier declares level 2 before level 1. Each field gets its own literal and none
        /// reads another, so this order changes no value. The trailing digit in the string, not the
        /// position of the line, decides which level a key names.
        /// </summary>
        public static string Skills_MagicBarier_2 = "MagicBarier_2";
        public static string Skills_MagicBarier_1 = "MagicBarier_1";
        public static string Skills_MagicBarier_3 = "MagicBarier_3";
        public static string Skills_MagicBarier_4 = "MagicBarier_4";
        public static string Skills_MagicBarier_5 = "MagicBarier_5";
        public static string Skills_MagicBarier_6 = "MagicBarier_6";
        public static string Skills_MagicBarier_7 = "MagicBarier_7";
        public static string Skills_MagicBarier_8 = "MagicBarier_8";
        public static string Skills_Polymorph_1 = "Polymorph_1";
        public static string Skills_Polymorph_2 = "Polymorph_2";
        public static string Skills_Polymorph_3 = "Polymorph_3";
        public static string Skills_Polymorph_4 = "Polymorph_4";
        public static string Skills_Polymorph_5 = "Polymorph_5";
        public static string Skills_Polymorph_6 = "Polymorph_6";
        public static string Skills_Polymorph_7 = "Polymorph_7";
        public static string Skills_Polymorph_8 = "Polymorph_8";
        /// <summary>
        /// The six runs from here through GoblinHeroSelfDmgBoost begin with "Lich", "Shaman",
        /// "Druid", "Vampire", "Elf" and "Goblin". None of these words is a full Heroes key. So a
        /// Heroes key with a suffix added, such as "HeroLich" plus "SelfLifeRegen_1", does not form
        /// any key here.
        /// </summary>
        public static string Skills_LichSelfLifeRegen_1 = "LichSelfLifeRegen_1";
        public static string Skills_LichSelfLifeRegen_2 = "LichSelfLifeRegen_2";
        public static string Skills_LichSelfLifeRegen_3 = "LichSelfLifeRegen_3";
        public static string Skills_LichSelfLifeRegen_4 = "LichSelfLifeRegen_4";
        public static string Skills_LichSelfLifeRegen_5 = "LichSelfLifeRegen_5";
        public static string Skills_LichSelfLifeRegen_6 = "LichSelfLifeRegen_6";
        public static string Skills_LichSelfLifeRegen_7 = "LichSelfLifeRegen_7";
        public static string Skills_LichSelfLifeRegen_8 = "LichSelfLifeRegen_8";
        public static string Skills_ShamanDamageAura_1 = "ShamanDamageAura_1";
        public static string Skills_ShamanDamageAura_2 = "ShamanDamageAura_2";
        public static string Skills_ShamanDamageAura_3 = "ShamanDamageAura_3";
        public static string Skills_ShamanDamageAura_4 = "ShamanDamageAura_4";
        public static string Skills_ShamanDamageAura_5 = "ShamanDamageAura_5";
        public static string Skills_ShamanDamageAura_6 = "ShamanDamageAura_6";
        public static string Skills_ShamanDamageAura_7 = "ShamanDamageAura_7";
        public static string Skills_ShamanDamageAura_8 = "ShamanDamageAura_8";
        public static string Skills_DruidSelfArmor_1 = "DruidSelfArmor_1";
        public static string Skills_DruidSelfArmor_2 = "DruidSelfArmor_2";
        public static string Skills_DruidSelfArmor_3 = "DruidSelfArmor_3";
        public static string Skills_DruidSelfArmor_4 = "DruidSelfArmor_4";
        public static string Skills_DruidSelfArmor_5 = "DruidSelfArmor_5";
        public static string Skills_DruidSelfArmor_6 = "DruidSelfArmor_6";
        public static string Skills_DruidSelfArmor_7 = "DruidSelfArmor_7";
        public static string Skills_DruidSelfArmor_8 = "DruidSelfArmor_8";
        public static string Skills_VampireHeroRage_1 = "VampireHeroRage_1";
        public static string Skills_VampireHeroRage_2 = "VampireHeroRage_2";
        public static string Skills_VampireHeroRage_3 = "VampireHeroRage_3";
        public static string Skills_VampireHeroRage_4 = "VampireHeroRage_4";
        public static string Skills_VampireHeroRage_5 = "VampireHeroRage_5";
        public static string Skills_VampireHeroRage_6 = "VampireHeroRage_6";
        public static string Skills_VampireHeroRage_7 = "VampireHeroRage_7";
        public static string Skills_VampireHeroRage_8 = "VampireHeroRage_8";
        public static string Skills_ElfHeroSelfSpeedup_1 = "ElfHeroSelfSpeedup_1";
        public static string Skills_ElfHeroSelfSpeedup_2 = "ElfHeroSelfSpeedup_2";
        public static string Skills_ElfHeroSelfSpeedup_3 = "ElfHeroSelfSpeedup_3";
        public static string Skills_ElfHeroSelfSpeedup_4 = "ElfHeroSelfSpeedup_4";
        public static string Skills_ElfHeroSelfSpeedup_5 = "ElfHeroSelfSpeedup_5";
        public static string Skills_ElfHeroSelfSpeedup_6 = "ElfHeroSelfSpeedup_6";
        public static string Skills_ElfHeroSelfSpeedup_7 = "ElfHeroSelfSpeedup_7";
        public static string Skills_ElfHeroSelfSpeedup_8 = "ElfHeroSelfSpeedup_8";
        public static string Skills_GoblinHeroSelfDmgBoost_1 = "GoblinHeroSelfDmgBoost_1";
        public static string Skills_GoblinHeroSelfDmgBoost_2 = "GoblinHeroSelfDmgBoost_2";
        public static string Skills_GoblinHeroSelfDmgBoost_3 = "GoblinHeroSelfDmgBoost_3";
        public static string Skills_GoblinHeroSelfDmgBoost_4 = "GoblinHeroSelfDmgBoost_4";
        public static string Skills_GoblinHeroSelfDmgBoost_5 = "GoblinHeroSelfDmgBoost_5";
        public static string Skills_GoblinHeroSelfDmgBoost_6 = "GoblinHeroSelfDmgBoost_6";
        public static string Skills_GoblinHeroSelfDmgBoost_7 = "GoblinHeroSelfDmgBoost_7";
        public static string Skills_GoblinHeroSelfDmgBoost_8 = "GoblinHeroSelfDmgBoost_8";
        public static string Skills_Berserk_1 = "Berserk_1";
        public static string Skills_Charge_1 = "Charge_1";
        /// <summary>
        /// CategoryInfo group: sixteen keys, each a single word with no number, except "w2", the
        /// only one that is lowercase and holds a digit. "Towers" also names a field group, and
        /// "Wall" starts the StaticBuildings key "Wall1". Category values are separate literals, so
        /// equal text across groups is only a spelling match.
        /// </summary>
        public static string CategoryInfo_Towers = "Towers";
        public static string CategoryInfo_Base = "Base";
        public static string CategoryInfo_Spawn = "Spawn";
        public static string CategoryInfo_Decorations = "Decorations";
        public static string CategoryInfo_AntiAir = "AntiAir";
        public static string CategoryInfo_Meele = "Meele";
        public static string CategoryInfo_Ranged = "Ranged";
        public static string CategoryInfo_AirUnit = "AirUnit";
        public static string CategoryInfo_LandUnit = "LandUnit";
        public static string CategoryInfo_Hero = "Hero";
        public static string CategoryInfo_Boss = "Boss";
        public static string CategoryInfo_Tank = "Tank";
        public static string CategoryInfo_Dragon = "Dragon";
        public static string CategoryInfo_Traps = "Traps";
        public static string CategoryInfo_Wall = "Wall";
        public static string CategoryInfo_w2 = "w2";
        /// <summary>
        /// Units group: thirty-two keys, all without a level suffix; "Decoy1" is the only one
        /// containing a digit. Some unit keys appear inside other keys, as "Champion" does in
        /// "UndeadChampion" and "MainBaseSpawnChampion_1". Code that finds a unit by substring
        /// search over these strings can therefore match more than one key.
        /// </summary>
        public static string Units_Champion = "Champion";
        public static string Units_Decoy1 = "Decoy1";
        public static string Units_ElfArcher = "ElfArcher";
        public static string Units_UndeadArcher = "UndeadArcher";
        public static string Units_GoblinSling = "GoblinSling";
        public static string Units_Ent = "Ent";
        public static string Units_UndeadGiant = "UndeadGiant";
        public static string Units_Cyclope = "Cyclope";
        public static string Units_ForestGolem = "ForestGolem";
        public static string Units_UndeadChampion = "UndeadChampion";
        public static string Units_Ogre = "Ogre";
        public static string Units_Lizardman = "Lizardman";
        public static string Units_UndeadMace = "UndeadMace";
        public static string Units_Goblin = "Goblin";
        public static string Units_GiantSpider = "GiantSpider";
        public static string Units_Hellhound = "Hellhound";
        public static string Units_GoblinHogRider = "GoblinHogRider";
        public static string Units_Driad = "Driad";
        public static string Units_Wraith = "Wraith";
        public static string Units_AncestorsGhost = "AncestorsGhost";
        public static string Units_Gryphon = "Gryphon";
        public static string Units_GoblinFlying = "GoblinFlying";
        public static string Units_Minotaur = "Minotaur";
        public static string Units_Succub = "Succub";
        public static string Units_Orc = "Orc";
        public static string Units_Werewolf = "Werewolf";
        public static string Units_Demon = "Demon";
        public static string Units_WinterTroll = "WinterTroll";
        public static string Units_Satyr = "Satyr";
        public static string Units_Huntress = "Huntress";
        public static string Units_GnollCrossbow = "GnollCrossbow";
        public static string Units_Gargoyle = "Gargoyle";
        /// <summary>
        /// FractionInfo group: three keys, "Forest", "Undead" and "Goblins". The same words begin
        /// keys in other groups, such as "ForestGolem", "UndeadArcher" and "HeroGoblinShaman".
        /// Those keys are separate literals, so the faction value is not stored in them and is not
        /// changed by editing them.
        /// </summary>
        public static string FractionInfo_Forest = "Forest";
        public static string FractionInfo_Undead = "Undead";
        public static string FractionInfo_Goblins = "Goblins";
        /// <summary>
        /// XpCardsCost group: eight keys that are the bare digit strings "1" to "8", the only group
        /// whose keys are numbers alone. They remain strings, so the key "3" is not the integer 3.
        /// Calling ToString on the integer 3 yields "3", which matches, while a padded "03" matches
        /// nothing here.
        /// </summary>
        public static string XpCardsCost_1 = "1";
        public static string XpCardsCost_2 = "2";
        public static string XpCardsCost_3 = "3";
        public static string XpCardsCost_4 = "4";
        public static string XpCardsCost_5 = "5";
        public static string XpCardsCost_6 = "6";
        public static string XpCardsCost_7 = "7";
        public static string XpCardsCost_8 = "8";
        /// <summary>
        /// ExpCardsRewards group: eight keys, "EXPReward1" to "EXPReward8". The stored text uses
        /// uppercase "EXP", while the field names spell the group as "Exp". Copying the field
        /// name's spelling therefore does not give the key; only the assigned string does.
        /// </summary>
        public static string ExpCardsRewards_EXPReward1 = "EXPReward1";
        public static string ExpCardsRewards_EXPReward2 = "EXPReward2";
        public static string ExpCardsRewards_EXPReward3 = "EXPReward3";
        public static string ExpCardsRewards_EXPReward4 = "EXPReward4";
        public static string ExpCardsRewards_EXPReward5 = "EXPReward5";
        public static string ExpCardsRewards_EXPReward6 = "EXPReward6";
        public static string ExpCardsRewards_EXPReward7 = "EXPReward7";
        public static string ExpCardsRewards_EXPReward8 = "EXPReward8";
        /// <summary>
        /// GameSettings group: one key, the lowercase word "main". Ordinal string comparison is
        /// case-sensitive, so "Main" would not equal it.
        /// </summary>
        public static string GameSettings_main = "main";
        /// <summary>
        /// ShopItems group: twenty-five keys in all. They are four chest items matching the
        /// UserChests shop chests, gold packs 1 to 3, premium packs 1 to 6, shields 1 to 3,
        /// "ShopItemGoblin", "ShopItemDragonAutoRespawn", six hero keys ending in "_1" and
        /// "BundlePack_1". The counts add up as 4 + 3 + 6 + 3 + 1 + 1 + 6 + 1 = 25.
        /// </summary>
        public static string ShopItems_ShopItemChest_e = "ShopItemChest_e";
        public static string ShopItems_ShopItemChest_l = "ShopItemChest_l";
        public static string ShopItems_ShopItemChest_m = "ShopItemChest_m";
        public static string ShopItems_ShopItemChestAllTypes_m = "ShopItemChestAllTypes_m";
        public static string ShopItems_GoldPack_1 = "GoldPack_1";
        public static string ShopItems_GoldPack_2 = "GoldPack_2";
        public static string ShopItems_GoldPack_3 = "GoldPack_3";
        public static string ShopItems_PremiumPack_1 = "PremiumPack_1";
        public static string ShopItems_PremiumPack_2 = "PremiumPack_2";
        public static string ShopItems_PremiumPack_3 = "PremiumPack_3";
        public static string ShopItems_PremiumPack_4 = "PremiumPack_4";
        public static string ShopItems_PremiumPack_5 = "PremiumPack_5";
        public static string ShopItems_PremiumPack_6 = "PremiumPack_6";
        public static string ShopItems_Shield_1 = "Shield_1";
        public static string ShopItems_Shield_2 = "Shield_2";
        public static string ShopItems_Shield_3 = "Shield_3";
        public static string ShopItems_ShopItemGoblin = "ShopItemGoblin";
        public static string ShopItems_ShopItemDragonAutoRespawn = "ShopItemDragonAutoRespawn";
        public static string ShopItems_HeroLich_1 = "HeroLich_1";
        public static string ShopItems_HeroShaman_1 = "HeroShaman_1";
        public static string ShopItems_HeroDruid_1 = "HeroDruid_1";
        public static string ShopItems_HeroFemaleVampire_1 = "HeroFemaleVampire_1";
        public static string ShopItems_HeroElfQueen_1 = "HeroElfQueen_1";
        public static string ShopItems_HeroGoblinPrincess_1 = "HeroGoblinPrincess_1";
        public static string ShopItems_BundlePack_1 = "BundlePack_1";
        /// <summary>
        /// Dragons group: four keys for "DragonRed", ending in Egg, Young, Teen and Adult in that
        /// order. DragonLevels below ends each of its keys with one of these same four words.
        /// </summary>
        public static string Dragons_DragonRedEgg = "DragonRedEgg";
        public static string Dragons_DragonRedYoung = "DragonRedYoung";
        public static string Dragons_DragonRedTeen = "DragonRedTeen";
        public static string Dragons_DragonRedAdult = "DragonRedAdult";
        /// <summary>
        /// DragonLevels group: twenty keys numbered 1 to 20, each "DragonLevel" plus the number
        /// plus a stage word. The stage word changes at fixed numbers: 1 to 5 end in "Egg", 6 to 11
        /// in "Young", 12 to 17 in "Teen" and 18 to 20 in "Adult", giving runs of 5, 6, 6 and 3.
        /// The number alone does not give the key: level 12 is "DragonLevel12Teen", and
        /// "DragonLevel12" is not defined.
        /// </summary>
        public static string DragonLevels_DragonLevel1Egg = "DragonLevel1Egg";
        public static string DragonLevels_DragonLevel2Egg = "DragonLevel2Egg";
        public static string DragonLevels_DragonLevel3Egg = "DragonLevel3Egg";
        public static string DragonLevels_DragonLevel4Egg = "DragonLevel4Egg";
        public static string DragonLevels_DragonLevel5Egg = "DragonLevel5Egg";
        public static string DragonLevels_DragonLevel6Young = "DragonLevel6Young";
        public static string DragonLevels_DragonLevel7Young = "DragonLevel7Young";
        public static string DragonLevels_DragonLevel8Young = "DragonLevel8Young";
        public static string DragonLevels_DragonLevel9Young = "DragonLevel9Young";
        public static string DragonLevels_DragonLevel10Young = "DragonLevel10Young";
        public static string DragonLevels_DragonLevel11Young = "DragonLevel11Young";
        public static string DragonLevels_DragonLevel12Teen = "DragonLevel12Teen";
        public static string DragonLevels_DragonLevel13Teen = "DragonLevel13Teen";
        public static string DragonLevels_DragonLevel14Teen = "DragonLevel14Teen";
        public static string DragonLevels_DragonLevel15Teen = "DragonLevel15Teen";
        public static string DragonLevels_DragonLevel16Teen = "DragonLevel16Teen";
        public static string DragonLevels_DragonLevel17Teen = "DragonLevel17Teen";
        public static string DragonLevels_DragonLevel18Adult = "DragonLevel18Adult";
        public static string DragonLevels_DragonLevel19Adult = "DragonLevel19Adult";
        public static string DragonLevels_DragonLevel20Adult = "DragonLevel20Adult";
        /// <summary>
        /// ShopCardsProgress group: fifty keys, "CardPurchase1" to "CardPurchase50", without gaps.
        /// A count outside 1 to 50 has no key. As with the campaign keys, text sorting places
        /// "CardPurchase10" before "CardPurchase2".
        /// </summary>
        public static string ShopCardsProgress_CardPurchase1 = "CardPurchase1";
        public static string ShopCardsProgress_CardPurchase2 = "CardPurchase2";
        public static string ShopCardsProgress_CardPurchase3 = "CardPurchase3";
        public static string ShopCardsProgress_CardPurchase4 = "CardPurchase4";
        public static string ShopCardsProgress_CardPurchase5 = "CardPurchase5";
        public static string ShopCardsProgress_CardPurchase6 = "CardPurchase6";
        public static string ShopCardsProgress_CardPurchase7 = "CardPurchase7";
        public static string ShopCardsProgress_CardPurchase8 = "CardPurchase8";
        public static string ShopCardsProgress_CardPurchase9 = "CardPurchase9";
        public static string ShopCardsProgress_CardPurchase10 = "CardPurchase10";
        public static string ShopCardsProgress_CardPurchase11 = "CardPurchase11";
        public static string ShopCardsProgress_CardPurchase12 = "CardPurchase12";
        public static string ShopCardsProgress_CardPurchase13 = "CardPurchase13";
        public static string ShopCardsProgress_CardPurchase14 = "CardPurchase14";
        public static string ShopCardsProgress_CardPurchase15 = "CardPurchase15";
        public static string ShopCardsProgress_CardPurchase16 = "CardPurchase16";
        public static string ShopCardsProgress_CardPurchase17 = "CardPurchase17";
        public static string ShopCardsProgress_CardPurchase18 = "CardPurchase18";
        public static string ShopCardsProgress_CardPurchase19 = "CardPurchase19";
        public static string ShopCardsProgress_CardPurchase20 = "CardPurchase20";
        public static string ShopCardsProgress_CardPurchase21 = "CardPurchase21";
        public static string ShopCardsProgress_CardPurchase22 = "CardPurchase22";
        public static string ShopCardsProgress_CardPurchase23 = "CardPurchase23";
        public static string ShopCardsProgress_CardPurchase24 = "CardPurchase24";
        public static string ShopCardsProgress_CardPurchase25 = "CardPurchase25";
        public static string ShopCardsProgress_CardPurchase26 = "CardPurchase26";
        public static string ShopCardsProgress_CardPurchase27 = "CardPurchase27";
        public static string ShopCardsProgress_CardPurchase28 = "CardPurchase28";
        public static string ShopCardsProgress_CardPurchase29 = "CardPurchase29";
        public static string ShopCardsProgress_CardPurchase30 = "CardPurchase30";
        public static string ShopCardsProgress_CardPurchase31 = "CardPurchase31";
        public static string ShopCardsProgress_CardPurchase32 = "CardPurchase32";
        public static string ShopCardsProgress_CardPurchase33 = "CardPurchase33";
        public static string ShopCardsProgress_CardPurchase34 = "CardPurchase34";
        public static string ShopCardsProgress_CardPurchase35 = "CardPurchase35";
        public static string ShopCardsProgress_CardPurchase36 = "CardPurchase36";
        public static string ShopCardsProgress_CardPurchase37 = "CardPurchase37";
        public static string ShopCardsProgress_CardPurchase38 = "CardPurchase38";
        public static string ShopCardsProgress_CardPurchase39 = "CardPurchase39";
        public static string ShopCardsProgress_CardPurchase40 = "CardPurchase40";
        public static string ShopCardsProgress_CardPurchase41 = "CardPurchase41";
        public static string ShopCardsProgress_CardPurchase42 = "CardPurchase42";
        public static string ShopCardsProgress_CardPurchase43 = "CardPurchase43";
        public static string ShopCardsProgress_CardPurchase44 = "CardPurchase44";
        public static string ShopCardsProgress_CardPurchase45 = "CardPurchase45";
        public static string ShopCardsProgress_CardPurchase46 = "CardPurchase46";
        public static string ShopCardsProgress_CardPurchase47 = "CardPurchase47";
        public static string ShopCardsProgress_CardPurchase48 = "CardPurchase48";
        public static string ShopCardsProgress_CardPurchase49 = "CardPurchase49";
        public static string ShopCardsProgress_CardPurchase50 = "CardPurchase50";
        /// <summary>
        /// ShopWorkersProgress group: two keys built like the card purchase keys, "WorkerPurchase"
        /// plus 1 or 2. A count of 0, or of 3 or more, has no key here.
        /// </summary>
        public static string ShopWorkersProgress_WorkerPurchase1 = "WorkerPurchase1";
        public static string ShopWorkersProgress_WorkerPurchase2 = "WorkerPurchase2";
        /// <summary>
        /// IAP_Steam group: six keys, "IAP_Steam_1" to "IAP_Steam_6". The group word itself holds
        /// an underscore and the key repeats it, so the field "IAP_Steam_IAP_Steam_4" stores
        /// "IAP_Steam_4". Splitting a field name at its first underscore gives "IAP" and a wrong
        /// remainder here. Splitting "UserChests_Arena3_r" at its last underscore leaves "r" and
        /// drops "Arena3". Neither split recovers the key reliably; only the assigned string does.
        /// </summary>
        public static string IAP_Steam_IAP_Steam_1 = "IAP_Steam_1";
        public static string IAP_Steam_IAP_Steam_2 = "IAP_Steam_2";
        public static string IAP_Steam_IAP_Steam_3 = "IAP_Steam_3";
        public static string IAP_Steam_IAP_Steam_4 = "IAP_Steam_4";
        public static string IAP_Steam_IAP_Steam_5 = "IAP_Steam_5";
        public static string IAP_Steam_IAP_Steam_6 = "IAP_Steam_6";
    }
}
