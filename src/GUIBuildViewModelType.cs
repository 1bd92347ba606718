/// <summary>
/// The menus of the build (base) scene; GUIBuildViewModel registers itself with the main menu
/// controller under its value. Some menus are named two ways in the code; those names share a
/// value.
/// </summary>
public enum GUIBuildViewModelType
{
	None = 0,
	MainMenu,
	ShopMenu,
	Shop = ShopMenu,
	CardsMenu,
	Cards = CardsMenu,
	CampaignMenu,
	ChoosePlayer,
	DeckBuilderMenu,
	DeckBuilder = DeckBuilderMenu,
	BattlelogMenu,
	BattleLog = BattlelogMenu,
	HeroInventoryItemsMenu,
	DragonEquipmentInventoryMenu = HeroInventoryItemsMenu,
	FriendsMenu,
	ClanMenu,
	AchievementMenu,
	RankingMenu,
	DailyRewards,
	GuardianMenu,
	BattleMenu,
	SettingsMenu,
	TierSpendingMenu,
	RegisterMenu,
	SocialMenu
}
