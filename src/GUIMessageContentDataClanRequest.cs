using Core.Chat;
using TMPro;
using UnityEngine;

/// <summary>
/// Chat message module of a request to join the clan: who asks (name, level, trophies), with
/// accept and reject buttons.
/// </summary>
public sealed class GUIMessageContentDataClanRequest : GUIMessageContentData
{
	[SerializeField] TextMeshProUGUI userNameLabel = null;
	[SerializeField] TextMeshProUGUI userLevelLabel = null;
	[SerializeField] TextMeshProUGUI userTrophiesLabel = null;

	MessageContentDataClanRequest messageContent;
	string requesterUid;

	public string RequesterUid { get => requesterUid; }

	/// <summary>
	/// Content of another kind leaves the module empty.
	/// </summary>
	public override void UpdateData(GUIMessagePanel parent, MessageContentData data)
	{
		base.UpdateData(parent, data);
		messageContent = data as MessageContentDataClanRequest;
		requesterUid = messageContent != null ? messageContent.RequesterUID : null;

		ClanInvitationWithMemberData request = messageContent != null ? messageContent.RequestData : null;
		if (userNameLabel != null)
		{
			userNameLabel.text = request != null ? request.userName : string.Empty;
		}
		if (userLevelLabel != null)
		{
			userLevelLabel.text = request != null ? request.userLevel.ToString() : string.Empty;
		}
		if (userTrophiesLabel != null)
		{
			userTrophiesLabel.text = request != null ? request.userTrophies.ToString() : string.Empty;
		}
	}

	public void OnAcceptButtonClick()
	{
		if (requesterUid != null)
		{
			parent.AcceptJoinRequest(requesterUid);
		}
	}

	public void OnRejectButtonClick()
	{
		if (requesterUid != null)
		{
			parent.RejectJoinRequest(requesterUid);
		}
	}
}
