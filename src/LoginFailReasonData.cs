using System;
using Core.Enums;

/// <summary>
/// A refused login, read from the errors of GetUser's answer: the reason, and for a user who is
/// being attacked the start of that battle and the user's level.
/// </summary>
public class LoginFailReasonData
{
	public LoginFailReason reason;
	public DateTime? battleStartTime;
	public int currentUserLevel;
}
