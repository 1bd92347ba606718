using Core.Settings;
using UnityEngine;

/// <summary>
/// Marks a child of a PlayerDefendSettingsContainerComponent with the instance of the defend
/// settings it stands for: an entity, or a growable.
/// </summary>
public class EntityInstanceContainerComponent : MonoBehaviour
{
	public EntityInstance EntityInstance;

	public BuildableEnvironmentInstance GrowableInstance;
}
