using System;

/// <summary>
/// One localization key of the shop merchant's lines, its place in the shopper's key table, and
/// whether it was shown since the last reset of its kind (so lines do not repeat too soon).
/// </summary>
[Serializable]
public class ShopperLocKeyWithBool
{
	private readonly string key;
	private readonly int index;
	private bool wasUsed;

	public ShopperLocKeyWithBool(string key, int index)
	{
		this.key = key;
		this.index = index;
	}

	public string Key
	{
		get { return key; }
	}

	public int Index
	{
		get { return index; }
	}

	public bool WasUsed
	{
		get { return wasUsed; }
	}

	public void SetUsed(bool used)
	{
		wasUsed = used;
	}
}
