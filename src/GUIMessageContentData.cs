using Core.Chat;
using UnityEngine;

/// <summary>
/// The module shown inside a chat message for content other than text (a help request, a clan
/// join request). The message panel hands it the message content; the module remembers the panel
/// to pass the player's actions back.
/// </summary>
public abstract class GUIMessageContentData : MonoBehaviour
{
	protected GUIMessagePanel parent;

	private MessageContentData content;

	/// <summary>
	/// Kind of the content shown; None until content is given.
	/// </summary>
	public MessageContentType ContentType
	{
		get { return content != null ? content.ContentType : MessageContentType.None; }
	}

	public virtual void UpdateData(GUIMessagePanel parent, MessageContentData data)
	{
		this.parent = parent;
		content = data;
	}
}
