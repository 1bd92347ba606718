using UnityEngine;

/// <summary>
/// Invisible is 0, so a portal starts hidden by default.
/// </summary>
public enum PortalState
{
	Invisible,
	BecomingVisible,
	Visible,
	BecomingInvisible
}
