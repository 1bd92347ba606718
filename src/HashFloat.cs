using System;

/// <summary>
/// A float kept in memory scrambled, with a check value beside it. Reading a value whose check no
/// longer fits (the memory was changed from outside) reports it to the callback, with the changed
/// value cut to a whole number, and the changed value is then taken as the current one.
/// </summary>
public class HashFloat
{
	private static readonly Random random = new Random();

	private readonly Action<int> onTamperDetected;

	private int key;
	private int scrambled;
	private int check;

	public HashFloat(Action<int> onTamperDetected)
	{
		this.onTamperDetected = onTamperDetected;
		Value = 0f;
	}

	public float Value
	{
		get
		{
			int bits = scrambled ^ key;
			float value = BitConverter.Int32BitsToSingle(bits);

			if (Check(bits, key) != check)
			{
				if (onTamperDetected != null)
				{
					onTamperDetected((int)value);
				}

				// Stored again, so the same change is reported only once.
				Value = value;
			}

			return value;
		}
		set
		{
			int bits = BitConverter.SingleToInt32Bits(value);
			lock (random)
			{
				key = random.Next(int.MinValue, int.MaxValue);
			}
			scrambled = bits ^ key;
			check = Check(bits, key);
		}
	}

	public static implicit operator float(HashFloat hashFloat)
	{
		return hashFloat.Value;
	}

	private static int Check(int bits, int key)
	{
		unchecked
		{
			int hash = bits * -1640531535;
			hash ^= hash >> 15;
			return hash + key * 31;
		}
	}
}
