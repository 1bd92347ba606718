using System;
using System.Collections.Generic;

/// <summary>
/// Two values kept together. Pairs with equal values are equal, so a pair can key a dictionary.
/// </summary>
[Serializable]
public class Pair<T1, T2>
{
	public T1 val1;
	public T2 val2;

	public Pair()
	{
	}

	public Pair(T1 val1, T2 val2)
	{
		this.val1 = val1;
		this.val2 = val2;
	}

	public override bool Equals(object obj)
	{
		Pair<T1, T2> other = obj as Pair<T1, T2>;
		if (other == null)
		{
			return false;
		}

		return EqualityComparer<T1>.Default.Equals(val1, other.val1) && EqualityComparer<T2>.Default.Equals(val2, other.val2);
	}

	public override int GetHashCode()
	{
		int hash1 = val1 == null ? 0 : EqualityComparer<T1>.Default.GetHashCode(val1);
		int hash2 = val2 == null ? 0 : EqualityComparer<T2>.Default.GetHashCode(val2);
		return unchecked(hash1 * 397 ^ hash2);
	}

	public override string ToString()
	{
		return "(" + val1 + ", " + val2 + ")";
	}
}
