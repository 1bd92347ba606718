using System;
using Core.Enums;

/// <summary>
/// One input of a news entry: its key and its text. News keeps a list of these next to the
/// dictionary it rebuilds from them.
/// </summary>
[Serializable]
public class NewsInputPair
{
	public NewsInputType type;
	public string data;
}
