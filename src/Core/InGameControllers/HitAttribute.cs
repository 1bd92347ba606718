namespace Core.InGameControllers
{
	/// <summary>
	/// Bit flags describing a hit; Normal (0) is a plain hit and the others combine, e.g. a
	/// critical stunning hit is Critical | Stun.
	/// </summary>
	[System.Flags]
	public enum HitAttribute
	{
		Normal = 0,
		Critical = 1 << 0,
		Stun = 1 << 1,
		Missed = 1 << 2,
		Dodged = 1 << 3,
		/// <summary>
		/// A bullet shown for a skill whose effect the skill applies itself; HandleHit ignores it.
		/// </summary>
		FakeBulletFromSkill = 1 << 4
	}
}
