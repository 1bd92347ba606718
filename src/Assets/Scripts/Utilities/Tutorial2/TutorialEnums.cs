/*
 * Holds the enum kinds the tutorial system uses: tutor animations, expressions and positions,
 * dialog placement and spike slots, pointer types, attachment and finger direction, button and
 * scene categories, and mission types. Only MissionType is a bit-flag set; every other enum here
 * takes its values from declaration order, starting at zero.
 */
namespace Assets.Scripts.Utilities.Tutorial2
{
	public enum Tutor3DAnimation
	{
		Idle,
		CheckItOut,
		Info,
		Facepalm,
		Congratulations,
		Contempt
	}

	public enum BlendType
	{
		RaycastBlock,
		Visibility,
		RaycastBlockAndVisibility
	}

	public enum DialogSpikeSlot
	{ 
		None,
		TopLeftCorner,
		Left,
		BotLeftCorner,
		BotLeftSide,
		Bot,
		BotRightSide,
		BotRightCorner,
		Right,
		TopRightCorner
	}

	public enum ButtonCategory
	{
		Common,
		Build,
		Gameplay
	}

	public enum GUIPointerType
	{
		Circle,
		Finger,
		Arrow
	}

	public enum GUIPointerAttachType
	{
		Simple,
		AtTarget,
		Follower
	}

	public enum FingerDirection
	{
		Down,
		Up,
		Left,
		Right
	}

	[System.Flags]
	public enum MissionType
	{
		None = 0,
		PVP = 0x1 << 0,
		Campaign01 = 0x1 << 1,
		Campaign02 = 0x1 << 2,
		Campaign03 = 0x1 << 3,
		/// <summary>
		/// Campaign = 2 | 4 | 8 = 14, so (value &amp; Campaign) != 0 holds for any single campaign
		/// mission, while PVP (1) stays outside it.
		/// </summary>
		Campaign = Campaign01 | Campaign02 | Campaign03
	}

	/// <summary>
	/// Any is 0 and None is 4, so a default or zeroed value reads as Any, not None.
	/// </summary>
	public enum SceneName
	{
		Any,
		Build,
		Gameplay,
		Common,
		None,
		Main,
		Menu,
		GUIChestAndHeroHall
	}

	public enum TutorDialogPredefinedPos
	{
		MiddleLeft,
		MiddleLeftShort,
		MiddleRight,
		MiddleRightShort,
		UpperLeft,
		UpperLeftShort,
		UpperRight,
		UpperRightShort,
		TopLeft,
		TopLeftShort,
		TopRight,
		TopRightShort
	}

    public enum TutorExpress
    {
        Express01,
        Express02,
        Express03,
        Express04,
        Express05
    }

    public enum TutorPositionSet 
    {
        BottomRight, 
        BottomLeft
    }
}
