using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dictionary Unity can store: before serialization its entries are written to two parallel
/// lists, after deserialization the dictionary is rebuilt from them. Derive a concrete class for
/// each key and value type, as Unity does not store open generic types.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	[SerializeField]
	private List<TKey> keys = new List<TKey>();

	[SerializeField]
	private List<TValue> values = new List<TValue>();

	public void OnBeforeSerialize()
	{
		keys.Clear();
		values.Clear();

		foreach (KeyValuePair<TKey, TValue> pair in this)
		{
			keys.Add(pair.Key);
			values.Add(pair.Value);
		}
	}

	/// <summary>
	/// Entries without a matching value (lists of different length) are dropped.
	/// </summary>
	public void OnAfterDeserialize()
	{
		Clear();

		int count = Math.Min(keys.Count, values.Count);
		for (int i = 0; i < count; i++)
		{
			this[keys[i]] = values[i];
		}
	}
}
