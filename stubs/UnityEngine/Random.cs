// Stand-in for UnityEngine.Random: seedable pseudo-random numbers (Range for int/float, value, insideUnitCircle,
// insideUnitSphere, onUnitSphere, rotation, ColorHSV, seed/InitState/state). A xorshift128 generator, so a seed gives a
// repeatable sequence.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			[SerializeField] internal uint s0;
			[SerializeField] internal uint s1;
			[SerializeField] internal uint s2;
			[SerializeField] internal uint s3;
		}

		static State s_State = Seeded((int)DateTime.Now.Ticks);
		static int s_Seed;

		static State Seeded(int seed)
		{
			State st;
			uint x = (uint)seed;
			st.s0 = x;
			st.s1 = x = 1812433253u * x + 1u;
			st.s2 = x = 1812433253u * x + 1u;
			st.s3 = 1812433253u * x + 1u;
			return st;
		}

		static uint Next()
		{
			uint t = s_State.s0 ^ (s_State.s0 << 11);
			s_State.s0 = s_State.s1;
			s_State.s1 = s_State.s2;
			s_State.s2 = s_State.s3;
			s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
			return s_State.s3;
		}

		// [0, 1] inclusive, as Unity's value.
		static float NextFloat01() { return (Next() & 0x7FFFFFu) / 8388607f; }

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_State = Seeded(seed);
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static State state
		{
			get { return s_State; }
			set { s_State = value; }
		}

		public static float value { get { return NextFloat01(); } }

		// min inclusive, max inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * NextFloat01();
		}

		// min inclusive, max exclusive (returns min when max <= min).
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			uint span = (uint)(max - min);
			return min + (int)(Next() % span);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
		}

		public static Quaternion rotation
		{
			get
			{
				float u1 = value, u2 = value, u3 = value;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(2f * Mathf.PI * u2), a * Mathf.Cos(2f * Mathf.PI * u2), b * Mathf.Sin(2f * Mathf.PI * u3), b * Mathf.Cos(2f * Mathf.PI * u3));
			}
		}

		public static Quaternion rotationUniform { get { return rotation; } }

		public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f); }

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
