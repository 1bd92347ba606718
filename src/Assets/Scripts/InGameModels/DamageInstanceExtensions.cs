using Core.Enums;

namespace Assets.Scripts.InGameModels
{
	/// <summary>
	/// Turns a plain amount of damage (or of healing, which goes through the same hit) into one
	/// hit of the given type.
	/// </summary>
	public static class DamageInstanceExtensions
	{
		public static DamageInstance ToDmgInstance(this float value, DamageType type, DamageAttribute attribute = DamageAttribute.None)
		{
			return new DamageInstance(value, type, attribute);
		}
	}
}
