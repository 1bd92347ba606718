using System;

/// <summary>
/// A friend invitation sent by the local user, as the server returns it: who was recommended
/// (GameSparks id and Facebook id), where the invitation stands, and the reward it gave.
/// </summary>
[Serializable]
public class InviteData
{
	public string recommended;
	public string recommendedFB;
	public InvitationState state;
	public string reward;
}
