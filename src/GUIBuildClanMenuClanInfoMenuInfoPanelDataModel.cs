/*
 * Holds the clan shown by the info panel and whether it is the local user's own clan, a flag
 * worked out once in the constructor.
 */
using UnityEngine;

public class GUIBuildClanMenuClanInfoMenuInfoPanelDataModel : GUIBuildDataModel
{
	#region Constructors

    public GUIBuildClanMenuClanInfoMenuInfoPanelDataModel(ClanData clanData)
    {
        this.clanData = clanData;
        // IsLocalUserClanInitialized is tested first, so LocalUserClan is read only once it is
        // initialized. The flag is a snapshot and does not follow later joins or leaves.
        isLocalUsersClan = PersistentSingleton<ClanManager>.instance.IsLocalUserClanInitialized && clanData.clanId == PersistentSingleton<ClanManager>.instance.LocalUserClan.clanId;
    }

	#endregion Constructors


	#region Public properties

    public ClanData ClanData
    {
        get { return clanData; }
    }

    public bool IsLocalUsersClan
    {
        get { return isLocalUsersClan; }
    }

	#endregion Public properties


	#region Private - Members

    private ClanData clanData;
    private bool isLocalUsersClan;

	#endregion Private - Members
}
