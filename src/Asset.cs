/*
 * Base record for a loaded asset (a timestamp, a size and the name of the bundle it came from),
 * plus a lookup that maps each AssetType to the Unity type it should be loaded as.
 * GameObjectAsset, ShaderAsset, SpriteAsset and TextureAsset derive from it. Each adds one Unity
 * object property and leaves Bundle as an empty string when no bundle name is given.
 */
using System;

public class Asset
{
	public double Timestamp { get; set; }

	public int Size { get; set; }

	public string Bundle { get; set; }

	/// <summary>
	/// Sprite kinds map to Sprite, prefab and panel kinds to GameObject, image kinds and
	/// BorderTexture to Texture, RotateCircle to Transform and Shader to Shader. For example,
	/// AssetType.CardImage yields typeof(Texture).
	/// </summary>
	public static Type GetAssetType(AssetType assetType)
	{
		switch (assetType)
		{
		case AssetType.SpawnSkillIcon:
		case AssetType.SpellSkillIcon:
		case AssetType.CardImagePart:
		case AssetType.HealthBarSprite:
		case AssetType.BorderPartImage:
		case AssetType.CardExpProgressSprite:
		case AssetType.RankingSprites:
		case AssetType.BattlelogSprite:
		case AssetType.BorderEvolveImage:
		case AssetType.HeroIconImage:
		case AssetType.ChoosePlayerChestSprite:
			return typeof(UnityEngine.Sprite);
		case AssetType.SkillIconContainerPrefab:
		case AssetType.EntityPrefab:
		case AssetType.SkinPrefab:
		case AssetType.SkillPrefab:
		case AssetType.CollectableObjectPrefab:
		case AssetType.MinimapIconsPrefab:
		case AssetType.HealthBarPrefab:
		case AssetType.CardPrefab:
		case AssetType.PlayerInfoPrefab:
		case AssetType.MapScenePrefab:
		case AssetType.AudioEventPrefab:
		case AssetType.ShopItemPrefab:
		case AssetType.TutorialPrefabs:
		case AssetType.FriendDataContainerPrefab:
		case AssetType.ChatMessagePanel:
		case AssetType.ClanRequestModule:
		case AssetType.HelpRequestModule:
		case AssetType.DailyRewardPrefab:
		case AssetType.RewardFriendInfoPrefab:
		case AssetType.ClanLocation:
		case AssetType.ClanMemberPanelPrefab:
		case AssetType.ClanInvitePanelPrefab:
		case AssetType.ClanPanel:
		case AssetType.ClanJoinRequestPanel:
		case AssetType.ContextPanelButtonPrefab:
		case AssetType.BattleLogPanelPrefab:
		case AssetType.TierSpendingMenuRewardPanelPrefab:
		case AssetType.PlayerRankingPanel:
		case AssetType.FTUERewardPopupCard:
		case AssetType.ChestOpeningSummaryCard:
		case AssetType.ChoosePlayerPreviewCard:
		case AssetType.AchievementPanel:
		case AssetType.CampaignRewardCard:
			return typeof(UnityEngine.GameObject);
		case AssetType.CardImage:
		case AssetType.ChestImage:
		case AssetType.CurrencyImage:
		case AssetType.ShopResourceImage:
		case AssetType.ShopChestImage:
		case AssetType.ShopOtherImage:
		case AssetType.GameplayIcons:
			return typeof(UnityEngine.Texture);
		case AssetType.BorderTexture:
			return typeof(UnityEngine.Texture);
		case AssetType.RotateCircle:
			return typeof(UnityEngine.Transform);
		case AssetType.Shader:
			return typeof(UnityEngine.Shader);
		}
		// Any AssetType without a case above falls back to the base UnityEngine.Object type.
		return typeof(UnityEngine.Object);
	}
}
