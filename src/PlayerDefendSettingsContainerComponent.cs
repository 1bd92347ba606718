using Core.Settings;
using Core.InGameModels;
using Core.InitData;
using UnityEngine;

/// <summary>
/// Scene component that keeps defendSettings in sync with its child transforms.
/// </summary>
public class PlayerDefendSettingsContainerComponent : MonoBehaviour
{
	public PlayerDefendSettings defendSettings = new PlayerDefendSettings();

	/// <summary>
	/// Ensures every entity has settings whose code name matches its own.
	/// </summary>
	public void CheckSettings()
	{
		foreach (var entity in this.defendSettings.entities)
		{
			if (entity.Settings == null)
				entity.Settings = new EntitySettings();
			if (entity.Settings.entityCodeName != entity.CodeName)
				entity.Settings.entityCodeName = entity.CodeName;
		}
	}

	public void Refresh()
	{
		CheckSettings();
		//обновляет entity так как если в инспекторе добавить пятый мирмидон, и если не нажать этой кнопки
		//то он останется виден в игре, но не будет использоваться в бою
		for (var i = 0; i < this.transform.childCount; i++)
		{
			var entityTransform = this.transform.GetChild(i);
			var container = entityTransform.GetComponent<EntityInstanceContainerComponent>();
			if (container == null)
			{
				// A child without a container is parsed from its name as "Type CodeName". Names
				// containing "Growable" become growables and all others become entities. A name
				// without a space is skipped.
				var entityData = entityTransform.name.Split(' ');
				if (entityData.Length < 2)
					continue;
				container = entityTransform.gameObject.AddComponent<EntityInstanceContainerComponent>();
				if (entityData[0].Contains("Growable"))
				{
					container.GrowableInstance = new BuildableEnvironmentInstance(entityData[1], entityTransform.position.ToVec2XZ(),
						entityTransform.rotation.eulerAngles.y, entityTransform);
					this.defendSettings.growables.Add(container.GrowableInstance);
				}
				else
				{
					container.EntityInstance = new EntityInstance(entityData[1], entityTransform.position.ToVec2XZ(), entityTransform.rotation.eulerAngles.y, true, new EntitySettings(), entityTransform);
					this.defendSettings.entities.Add(container.EntityInstance);
				}
				continue;
			}

			// Existing instances only get their position and yaw refreshed from the transform.
			if (this.defendSettings.entities.Contains(container.EntityInstance))
			{
				container.EntityInstance.Position2D = entityTransform.position.ToVec2XZ();
				container.EntityInstance.Rotation = entityTransform.rotation.eulerAngles.y;
			}
			else if (this.defendSettings.growables.Contains(container.GrowableInstance))
			{
				container.GrowableInstance.Position2D = entityTransform.position.ToVec2XZ();
				container.GrowableInstance.Rotation = entityTransform.rotation.eulerAngles.y;
			}
		}

		// Instances whose transform was destroyed are removed. They are collected first because a
		// list cannot be changed while it is being enumerated.
		var discardedEntites = new System.Collections.Generic.List<EntityInstance>();
		foreach (var entity in this.defendSettings.entities)
		{
			if (entity.Trans == null)
				discardedEntites.Add(entity);
		}
		foreach (var entity in discardedEntites)
			this.defendSettings.entities.Remove(entity);


		var discardedGrowables = new System.Collections.Generic.List<BuildableEnvironmentInstance>();
		foreach (var growable in this.defendSettings.growables)
		{
			if (growable.Trans == null)
				discardedGrowables.Add(growable);
		}
		foreach (var growable in discardedGrowables)
			this.defendSettings.growables.Remove(growable);
	}
}
