using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The visual part of a growable or decoration (a skin prefab) with its renderers and the
/// obstacles it puts on the navmesh.
/// </summary>
public class BuildableEnvironmentSkin : MonoBehaviour
{
	public Renderer mainRenderer;
	public Renderer[] otherRenderers = new Renderer[0];
	public GameObject navMeshObstacleGroup;

	public IEnumerable<Renderer> AllRenderers
	{
		get
		{
			if (mainRenderer != null)
			{
				yield return mainRenderer;
			}
			foreach (Renderer renderer in otherRenderers)
			{
				if (renderer != null)
				{
					yield return renderer;
				}
			}
		}
	}
}
