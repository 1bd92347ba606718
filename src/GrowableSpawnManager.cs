using System.Collections.Generic;
using Core.InitData;
using Core.Settings;
using UnityEngine;

/// <summary>
/// Places the growables of a base on the map grid and removes them when the player pays for it.
/// A growable's skin is picked by the arena level, cycling through the growable's skins.
/// </summary>
public class GrowableSpawnManager : PersistentSingleton<GrowableSpawnManager>
{
	/// <summary>
	/// Creates a growable at position, takes its cells from gridPos on, and gives it the skin of
	/// the level.
	/// </summary>
	public Growable SpawnGrowableOnMap(GrowableInitData initData, Vector2Int gridPos, Vector3 position, float rotation, int level)
	{
		Quaternion rot = initData.isRotable ? Quaternion.Euler(0f, rotation, 0f) : Quaternion.identity;

		GameObject go = new GameObject("Growable " + initData.codeName);
		go.transform.position = position;
		go.transform.rotation = rot;

		Growable growable = go.AddComponent<Growable>();
		growable.SavedPosition2D = new Vector2(position.x, position.z);
		growable.Init(initData, new BuildEnvironmentDynamicData());
		growable.PlaceBuildingAtGrid(gridPos);

		if (initData.skinCodeNames != null && initData.skinCodeNames.Count > 0)
		{
			int skinIndex = Mathf.Max(0, level - 1) % initData.skinCodeNames.Count;
			BuildableEnvironmentSkin skin = AssetPool.LoadPrefabInstance<BuildableEnvironmentSkin>(initData.skinCodeNames[skinIndex], position, rot);
			growable.SetSkin(skin);
		}

		return growable;
	}

	/// <summary>
	/// Asks the backend to remove the growable (it charges the removal price); on success the
	/// growable leaves the user's defend settings and the map. The growable is found in the
	/// user's list by code name and stored position.
	/// </summary>
	public void RemoveGrowable(Growable growable)
	{
		List<BuildableEnvironmentInstance> saved = User.LocalUser.DefendSettings.Growables;
		int listId = FindListId(saved, growable);
		if (listId < 0)
		{
			Debug.LogError("Growable " + growable.CodeName + " at " + growable.SavedPosition2D + " is not in the user's defend settings");
			return;
		}

		PersistentSingleton<BackendServices>.instance.RemoveGrowable(listId,
			() =>
			{
				int id = FindListId(saved, growable);
				if (id >= 0)
				{
					saved.RemoveAt(id);
				}
				AnalyticsManager.SendRemoveGrowable(growable.CodeName);
				DestroyGrowable(growable);
			},
			() =>
			{
				Debug.LogWarning("Removing growable " + growable.CodeName + " failed");
			});
	}

	private void DestroyGrowable(Growable growable)
	{
		if (growable == null)
		{
			return;
		}
		growable.FreeGridFromMe();
		Destroy(growable.gameObject);
	}

	private static int FindListId(List<BuildableEnvironmentInstance> saved, Growable growable)
	{
		if (saved == null)
		{
			return -1;
		}
		int best = -1;
		float bestSqrDistance = float.PositiveInfinity;
		for (int i = 0; i < saved.Count; i++)
		{
			BuildableEnvironmentInstance instance = saved[i];
			if (instance == null || instance.CodeName != growable.CodeName)
			{
				continue;
			}
			float sqrDistance = (instance.Position2D - growable.SavedPosition2D).sqrMagnitude;
			if (sqrDistance < bestSqrDistance)
			{
				bestSqrDistance = sqrDistance;
				best = i;
			}
		}
		return best;
	}
}
