using System;

/// <summary>
/// An owned card and whether the player has looked at it since getting it.
/// </summary>
[Serializable]
public class OwnedAndCheckedCard
{
	public string baseCardCodeName;
	public bool wasChecked;

	public OwnedAndCheckedCard()
	{
	}

	public OwnedAndCheckedCard(string baseCardCodeName)
	{
		this.baseCardCodeName = baseCardCodeName;
		wasChecked = false;
	}
}
