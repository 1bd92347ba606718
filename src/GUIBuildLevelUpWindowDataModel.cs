/*
 * Captures at construction what the level-up window needs: the user level, the base level from the
 * level table, whether that base level exceeds the one saved in player prefs, and the background
 * alpha.
 */
using Core.InitData;

public class GUIBuildLevelUpWindowDataModel : GUIDataModel
	{
		private const float OVER_WINDOW_ALPHA = 0.9f;

		private const float NORMAL_ALPHA = 0.7f;

		private int currentUserLevel;

		private int currentBaseLevel;

		private bool baseLeveledUp;

		private float targetAlpha;

		public int CurrUserLevel
		{
			get
			{
				return currentUserLevel;
			}
		}

		public int CurrBaseLevel
		{
			get
			{
				return currentBaseLevel;
			}
		}

		public bool BaseLevelChanged
		{
			get
			{
				return baseLeveledUp;
			}
		}

		public float TargetAlpha
		{
			get
			{
				return targetAlpha;
			}
		}

		public GUIBuildLevelUpWindowDataModel(bool overWindow)
		{
			targetAlpha = (overWindow ? OVER_WINDOW_ALPHA : NORMAL_ALPHA);
			currentUserLevel = User.LocalUser.Level;
			int savedBaseLevel = 0;
			if (PlayerPrefsManager.HasKey("currentBaseLevel"))
			{
				savedBaseLevel = PlayerPrefsManager.GetInt("currentBaseLevel");
			}
			// Levels are 1-based, so level 1 reads entry 0 and a level of 0 would index -1.
			PlayerLevelConfig playerLevelConfig = PersistentSingleton<InitDataManager>.instance.PlayerLevels[currentUserLevel - 1];
			currentBaseLevel = playerLevelConfig.mainBaseLevel;
			// With no saved key savedBaseLevel is 0, so any positive base level counts as a rise;
			// e.g. saved 2 and table 3 gives true, and the next model then sees 3 and gives false.
			baseLeveledUp = (currentBaseLevel > savedBaseLevel);
			// The new level is saved whenever it rises, creating the key if it does not exist
			// yet.
			if (currentBaseLevel > savedBaseLevel)
			{
				PlayerPrefsManager.SetInt("currentBaseLevel", currentBaseLevel);
			}
		}
	}
