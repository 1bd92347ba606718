/*
 * Maps each asset category to one or more folder prefixes and can join an asset name onto each of
 * them to form candidate paths. Most categories give one folder. Entity and skin prefabs can
 * instead expand into several category subfolders. Every prefix ends in a slash, so a bare name
 * can be appended directly. Unhandled categories log an error and leave a null entry in the
 * returned array.
 */
using UnityEngine;

/// <summary>
/// Several constants share a value, such as "GUI/Build/Chat/" and "GUI/Build/Clan/". Many switch
/// cases below repeat the string literally instead of naming the constant, so editing a constant
/// does not always change what GetAssetPaths returns.
/// </summary>
public class AssetPath
{
    /// <summary>
    /// The trailing slash is needed: GetAssetPaths(name, type) appends the name directly, so
    /// SkillPrefabsPath plus "Fireball" gives "Skills/Fireball".
    /// </summary>
    public const string SpawnSkillIconsPath = "GUI/HUDSkills/Spawns/";
    public const string SpellSkillIconsPath = "GUI/HUDSkills/Spells/";
    public const string SkillIconContainerPrefabsPath = "GUI/SkillIconContainers/";
    public const string EntityPrefabsPath = "Entities/";
    public const string SkinPrefabsPath = "Skins/";
    public const string SkillPrefabsPath = "Skills/";
    public const string CollectableObjectPrefabsPath = "Collectables/";
    public const string MinimapIconsPrefabsPath = "GUI/MinimapIcons/";
    public const string HealthBarPrefabPath = "GUI/HealthBar/";
    public const string CardPrefabsPath = "GUI/Cards/";
    public const string CardImagesPath = "GUI/Cards/Small/";
    public const string CardImagesPartsPath = "GUI/Cards/Parts/";
    /// <summary>
    /// Same value as GUIScenesPath. Neither constant is read by the PlayerInfoPrefab or GUIScene
    /// cases, which use the literal "GUI/".
    /// </summary>
    public const string PlayerPrefabPath = "GUI/";
    public const string HealthBarSpritesPath = "GUI/HUDHealthbar/";
    public const string RotateCirclePrefabPath = "GUI/RotateCircle/";
    public const string ChestImagesPath = "GUI/Chests/";
    public const string CurrencyImagesPath = "GUI/Currency/";
    public const string ShopResourceImagesPath = "GUI/WindowSpecific/Shop/Resources2/";
    public const string ShopIconsPositionsPrefabsPath = "GUI/Shop/IconsPositions/";
    public const string ShopChestsImagesPath = "GUI/WindowSpecific/Shop/Chests/";
    public const string BorderPartImagesPath = "GUI/Cards/CardBorderParts/";
    public const string CardExpProgressImagesPath = "GUI/Cards/ExpProgress/";
    public const string RankingSpritesPath = "GUI/Ranking/";
    public const string BorderTexturesPath = "GUI/Cards/NewNewBorderTextures/";
    public const string GUIScenesPath = "GUI/";
    public const string MapScenesPath = "Maps/";
    public const string AudioEventsPath = "Audio/";
    public const string BattlelogSpritesPath = "GUI/Battlelog/";
    public const string BorderEvolveImagesPath = "GUI/Cards/BorderEvolveTextures/";
    public const string ShopItemsPrefabsPath = "GUI/WindowSpecific/Shop/ItemsPrefabs/";
    public const string ShopOtherImagesPath = "GUI/WindowSpecific/Shop/Other/";
    public const string HeroIconsImagesPath = "GUI/HeroIcons/";
    public const string SpecialOfferOneItemBlursImagesPath = "GUI/SpecialOffer/OneItemBlurs/";
    public const string DragonImagesPath = "GUI/WindowSpecific/DragonImages/";
    public const string ShadersPath = "Shaders/";
    public const string BaseIconsPath = "GUI/WindowSpecific/BaseInfoWindow/BaseIcons/";
    public const string TutorialPrefabsPath = "Tutorial/";
    public const string ItemBonusIconsPath = "GUI/ItemBonusIcons/";
    /// <summary>
    /// Same value as AchievementPanelPath. Both the FriendDataContainerPrefab and AchievementPanel
    /// cases use the literal "GUI/Build/", not these constants.
    /// </summary>
    public const string FriendDataContainerPath = "GUI/Build/";
    public const string ChoosePlayerChestSpritesPath = "GUI/ChoosePlayer/Chests/";
    public const string ChatMessagePanelPath = "GUI/Build/Chat/";
    public const string ClanRequestModulePath = "GUI/Build/Chat/";
    public const string HelpRequestModulePath = "GUI/Build/Chat/";
    public const string DailyRewardPrefabPath = "GUI/Build/DailyRewards/";
    public const string RewardFriendInfoPrefabPath = "GUI/Build/DailyRewards/";
    public const string ClanMemberPanelPrefabPath = "GUI/Build/Clan/";
    public const string ClanlocationPrefabPath = "GUI/Build/Clan/";
    public const string ClanInvitePanelPrefabPath = "GUI/Build/Clan/";
    public const string ClanPanelPrefabPath = "GUI/Build/Clan/";
    public const string ClanJoinRequestPrefabPath = "GUI/Build/Clan/";
    public const string ContextPanelButtonPrefabPath = "GUI/Build/ContextPanel/";
    public const string BattlelogPanelPrefabPath = "GUI/Build/BattleLog/";
    public const string TierSpendingMenuRewardPanelPrefabPath = "GUI/Build/TierSpending/";
    public const string PlayerRankingPanelPrefabPath = "GUI/Build/Ranking/";
    /// <summary>
    /// Unlike its neighbours, this name has no Path suffix. The FTUERewardPopupCard case reads it
    /// by this exact name.
    /// </summary>
    public const string FTUERewardPopupCard = "GUI/Common/FTUERewardPopup/";
    public const string ChestOpeningSummaryCardPath = "GUI/Common/ChestOpeningSummary/";
    public const string ChoosePlayerPreviewCardPath = "GUI/Build/ChoosePlayerMenu/";
    public const string AchievementPanelPath = "GUI/Build/";
    public const string GameplayIconsPath = "GUI/GameplayIcons/";
    public const string CampaignRewardCardPath = "GUI/Build/Campaign/";

    /// <summary>
    /// Returns a newly allocated array on every call, so callers may change its entries. The
    /// subdirs flag is read only by the EntityPrefab and SkinPrefab cases. For every other type,
    /// the result has exactly one element whatever subdirs is.
    /// </summary>
    public static string[] GetAssetPaths (AssetType type, bool subdirs = true)
    {
        // Starts as one null slot. Each single-folder case fills slot 0, the two subdir branches
        // replace the whole array, and the default case leaves the slot null.
        string[] paths = new string[1];

        switch (type)
        {
            case AssetType.SpawnSkillIcon:
                paths[0] = SpawnSkillIconsPath;
                break;

            case AssetType.SpellSkillIcon:
                paths[0] = SpellSkillIconsPath;
                break;

            case AssetType.SkillIconContainerPrefab:
                paths[0] = SkillIconContainerPrefabsPath;
                break;

            case AssetType.EntityPrefab:
                // With subdirs, four subfolders are returned and the Entities/ root itself is not.
                // Without it, only the root is returned. A caller that searches the returned
                // folders must pass true to reach assets stored in these subfolders.
                if (subdirs)
                {
                    paths = new string[] { "Entities/Mover/",
                                           "Entities/Attacker/",
                                           "Entities/Entity/",
					                       "Entities/UserChest/" };
                }
                else
                {
                    paths[0] = EntityPrefabsPath;
                }
                break;

            case AssetType.SkinPrefab:
                if (subdirs)
                {
                    // Six subfolders under Skins/, again without the root folder itself.
                    paths = new string[] {  "Skins/Mover/",
                                            "Skins/Attacker/",
                                            "Skins/Entity/",
							                "Skins/UserChest/",
                                            "Skins/Misc/",
							                "Skins/BuildableEnvironment/" };
                }
                else
                {
                    paths[0] = SkinPrefabsPath;
                }
                break;

            case AssetType.SkillPrefab:
                paths[0] = SkillPrefabsPath;
                break;

            case AssetType.CollectableObjectPrefab:
                paths[0] = CollectableObjectPrefabsPath;
                break;

            case AssetType.MinimapIconsPrefab:
                paths[0] = MinimapIconsPrefabsPath;
                break;

            case AssetType.HealthBarPrefab:
                paths[0] = HealthBarPrefabPath;
                break;

            case AssetType.CardPrefab:
                paths[0] = CardPrefabsPath;
                break;

            case AssetType.CardImage:
                paths[0] = CardImagesPath;
                break;

            case AssetType.CardImagePart:
                paths[0] = CardImagesPartsPath;
                break;

            case AssetType.PlayerInfoPrefab:
                // Literal equal to PlayerPrefabPath, so changing that constant does not change
                // this case.
                paths[0] = "GUI/";
                break;

            case AssetType.HealthBarSprite:
                paths[0] = HealthBarSpritesPath;
                break;

            case AssetType.RotateCircle:
                paths[0] = RotateCirclePrefabPath;
                break;

            case AssetType.ChestImage:
                paths[0] = ChestImagesPath;
                break;

            case AssetType.CurrencyImage:
                paths[0] = CurrencyImagesPath;
                break;

            case AssetType.ShopResourceImage:
                paths[0] = ShopResourceImagesPath;
                break;

            case AssetType.ShopChestImage:
                paths[0] = ShopChestsImagesPath;
                break;

            case AssetType.BorderPartImage:
                paths[0] = BorderPartImagesPath;
                break;

            case AssetType.CardExpProgressSprite:
                paths[0] = CardExpProgressImagesPath;
                break;

            case AssetType.RankingSprites:
                paths[0] = RankingSpritesPath;
                break;

            case AssetType.BorderTexture:
                paths[0] = BorderTexturesPath;
                break;

            case AssetType.GUIScene:
                // Literal equal to GUIScenesPath; GUI scenes and player info prefabs resolve to
                // the same folder.
                paths[0] = "GUI/";
                break;

            case AssetType.MapScene:
                paths[0] = MapScenesPath;
                break;

            // MapScene and MapScenePrefab both resolve to MapScenesPath, so a path alone cannot
            // tell the two types apart.
            case AssetType.MapScenePrefab:
                paths[0] = MapScenesPath;
                break;

            case AssetType.AudioEventPrefab:
                paths[0] = AudioEventsPath;
                break;

            case AssetType.BattlelogSprite:
                paths[0] = BattlelogSpritesPath;
                break;

            case AssetType.BorderEvolveImage:
                paths[0] = BorderEvolveImagesPath;
                break;

            case AssetType.ShopItemPrefab:
                paths[0] = ShopItemsPrefabsPath;
                break;

            case AssetType.ShopOtherImage:
                paths[0] = ShopOtherImagesPath;
                break;

            case AssetType.HeroIconImage:
                paths[0] = HeroIconsImagesPath;
                break;

            case AssetType.SpecialOfferOneItemBlurImage:
                paths[0] = SpecialOfferOneItemBlursImagesPath;
                break;

            case AssetType.DragonImage:
                paths[0] = DragonImagesPath;
                break;

            case AssetType.Shader:
                paths[0] = ShadersPath;
                break;

            case AssetType.BaseIcon:
                paths[0] = BaseIconsPath;
                break;

            case AssetType.TutorialPrefabs:
                paths[0] = TutorialPrefabsPath;
                break;

            case AssetType.ItemBonusIcons:
                paths[0] = ItemBonusIconsPath;
                break;

            case AssetType.FriendDataContainerPrefab:
                // Literal equal to FriendDataContainerPath and AchievementPanelPath.
                paths[0] = "GUI/Build/";
                break;

            case AssetType.ChoosePlayerChestSprite:
                paths[0] = ChoosePlayerChestSpritesPath;
                break;

            case AssetType.ChatMessagePanel:
                // This case and the next two all return "GUI/Build/Chat/", written as literals
                // rather than through their matching constants.
                paths[0] = "GUI/Build/Chat/";
                break;

            case AssetType.ClanRequestModule:
                paths[0] = "GUI/Build/Chat/";
                break;

            case AssetType.HelpRequestModule:
                paths[0] = "GUI/Build/Chat/";
                break;

            case AssetType.DailyRewardPrefab:
                // DailyRewardPrefab and RewardFriendInfoPrefab share this folder through literals,
                // not DailyRewardPrefabPath or RewardFriendInfoPrefabPath.
                paths[0] = "GUI/Build/DailyRewards/";
                break;

            case AssetType.RewardFriendInfoPrefab:
                paths[0] = "GUI/Build/DailyRewards/";
                break;


			case AssetType.ClanLocation:
				// This case and the four that follow all return "GUI/Build/Clan/" as a literal.
				// Editing any of the five Clan constants above has no effect on them.
				paths[0] = "GUI/Build/Clan/";
			break;

            case AssetType.ClanMemberPanelPrefab:
                paths[0] = "GUI/Build/Clan/";
            break;

            case AssetType.ClanInvitePanelPrefab:
                paths[0] = "GUI/Build/Clan/";
            break;

            case AssetType.ClanPanel:
                paths[0] = "GUI/Build/Clan/";
            break;

            case AssetType.ClanJoinRequestPanel:
                paths[0] = "GUI/Build/Clan/";
            break;

            case AssetType.ContextPanelButtonPrefab:
                // From here on, most cases read the matching constant again.
                paths[0] = ContextPanelButtonPrefabPath;
            break;

            case AssetType.BattleLogPanelPrefab:
                paths[0] = BattlelogPanelPrefabPath;
            break;

            case AssetType.TierSpendingMenuRewardPanelPrefab:
                paths[0] = TierSpendingMenuRewardPanelPrefabPath;
            break;

            case AssetType.PlayerRankingPanel:
                paths[0] = PlayerRankingPanelPrefabPath;
            break;
			
            case AssetType.FTUERewardPopupCard:
                paths[0] = FTUERewardPopupCard;
			break;

            case AssetType.ChestOpeningSummaryCard:
                paths[0] = ChestOpeningSummaryCardPath;
            break;

            case AssetType.ChoosePlayerPreviewCard:
                paths[0] = ChoosePlayerPreviewCardPath;
            break;

            case AssetType.AchievementPanel:
                // Literal, equal to AchievementPanelPath.
                paths[0] = "GUI/Build/";
            break;

            case AssetType.GameplayIcons:
                paths[0] = GameplayIconsPath;
            break;

            case AssetType.CampaignRewardCard:
                paths[0] = CampaignRewardCardPath;
            break;
 
            // An unhandled type logs an error but still returns the one-element array holding
            // null, so this method itself throws nothing for it.
            default:
                Debug.LogError("Unable to get path for " + type);
                break;
        }

        return paths;
    }

    public static string[] GetAssetPaths(string name, AssetType type)
    {
        // Uses the default subdirs = true, so entity and skin names are expanded across every
        // subfolder, not the root folder.
        string[] paths = GetAssetPaths (type);
        // Changing the array in place is harmless because GetAssetPaths(type) returns a fresh
        // array on every call.
        for (int i = 0; i < paths.Length; i++)
        {
            // Appends the name to each folder. For example, "Knight" with EntityPrefab gives
            // "Entities/Mover/Knight", "Entities/Attacker/Knight", "Entities/Entity/Knight" and
            // "Entities/UserChest/Knight". For an unhandled type the null slot plus the name
            // yields just the name, since C# string concatenation treats null as empty.
            paths[i] += name;
        }

        return paths;
    }
}
