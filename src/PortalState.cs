using UnityEngine;

/// <summary>
/// Invisible is 0, so a portal starts hidden by default.
/// </summary>
public enum PortalState
{
	Invisible,
	BecomingVisible,
	Visible,
	BecomingInvisible,
	// Other names the battle code waits for once the portal is gone again.
	Static = Invisible,
	Inactive = Invisible,
	Hidden = Invisible
}
