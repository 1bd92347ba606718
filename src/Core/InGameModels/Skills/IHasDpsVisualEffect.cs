using UnityEngine;

namespace Core.InGameModels.Skills
{
	/// <summary>
	/// A skill that deals damage over time and has an effect the view spawns on the entity for it.
	/// </summary>
	public interface IHasDpsVisualEffect
	{
		Transform DpsVFX { get; }
	}
}
