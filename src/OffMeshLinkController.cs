/*
 * Maps coarse XZ grid cells to off-mesh link emitters, so a world position can be matched to the
 * link whose end lies there. Registered emitters wait in a set until Initialize stamps each link's
 * start and end into the grid and then empties the set, so Initialize must run after the emitters
 * have registered. Unregistering drops an emitter that is still waiting in the set; otherwise it
 * clears the grid cells that emitter owns.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffMeshLinkController : DestroyableSingleton<OffMeshLinkController>
{
	private HashSet<OffMeshLinkEmitter> offMeshLinkList;

	private Dictionary<Pair<int,int>, OffMeshLinkEmitter> offMeshDict = new Dictionary<Pair<int,int>, OffMeshLinkEmitter>();

	/// <summary>
	/// Cells are 1/precisionScale world units wide: x = 2.37 gives FloorToInt(23.7) = 23.
	/// </summary>
	public const float precisionScale = 10;

	protected override sealed void Awake()
	{
		base.Awake();

		offMeshDict = new Dictionary<Pair<int, int>, OffMeshLinkEmitter>();
		offMeshLinkList = new HashSet<OffMeshLinkEmitter>();
    }

    public void Initialize()
	{
		foreach (var item in offMeshLinkList)
		{
			RegisterLinkOnPos(item.Link.startTransform.position, item);
			RegisterLinkOnPos(item.Link.endTransform.position, item);
		}

		offMeshLinkList.Clear();
    }

    public void RegisterOffMeshLinkEmitter(OffMeshLinkEmitter offMeshLinkEmitter)
	{
		offMeshLinkList.Add(offMeshLinkEmitter);
	}

	public void UnRegisterOffMeshLinkEmitter(OffMeshLinkEmitter offMeshLinkEmitter)
	{
		if (offMeshLinkList.Remove(offMeshLinkEmitter))
		{
			return;
		}
		UnRegisterLinkOnPos(offMeshLinkEmitter.Link.startTransform.position, offMeshLinkEmitter);
		UnRegisterLinkOnPos(offMeshLinkEmitter.Link.endTransform.position, offMeshLinkEmitter);
	}

	public OffMeshLinkEmitter FindOffMeshLinkEmitterForPos(Vector3 pos)
	{
		var x = WorldPosValToDictPos(pos.x);
		var z = WorldPosValToDictPos(pos.z);
		OffMeshLinkEmitter result = null;

		if (offMeshDict.TryGetValue(new Pair<int, int>(x, z), out result))
		{
			return result;
		}
		return null;
	}

	private int WorldPosValToDictPos(float val)
    {
        return Mathf.FloorToInt(val * precisionScale);
    }

	private void RegisterLinkOnPos(Vector3 pos, OffMeshLinkEmitter linkData)
	{
		var x = WorldPosValToDictPos(pos.x);
		var z = WorldPosValToDictPos(pos.z);

		// Each endpoint fills its own cell and the eight around it, so a lookup up to about one
		// cell away still finds the link; a later registration overwrites a shared cell.
		for (int i = -1; i <= 1; ++i)
			for (int j = -1; j <= 1; ++j)
				offMeshDict[new Pair<int, int>(x + i, z + j)] = linkData;
	}
	private void UnRegisterLinkOnPos(Vector3 pos, OffMeshLinkEmitter linkData)
	{
		var x = WorldPosValToDictPos(pos.x);
		var z = WorldPosValToDictPos(pos.z);
		OffMeshLinkEmitter offMeshLinkData = null;

        for (int i = -1; i <= 1; ++i)
            for (int j = -1; j <= 1; ++j)
				if (offMeshDict.TryGetValue(new Pair<int, int>(x + i, z + j), out offMeshLinkData))
				{
					// Only cells still mapped to this emitter are removed, leaving cells that
					// another emitter has overwritten.
					if (offMeshLinkData == linkData)
					{
						offMeshDict.Remove(new Pair<int, int>(x + i, z + j));
					}
				}
    }
}
