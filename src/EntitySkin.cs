using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The visual part of an entity (a skin prefab), holding its renderer, animation, sound and effect
/// settings. Trap skins show their armed or disarmed objects.
/// </summary>
public class EntitySkin : MonoBehaviour
{
	public RendererSettings rendererSettings = new RendererSettings();
	public AnimSettings animSettings = new AnimSettings();
	public EntityAudioSettings audioSettings = new EntityAudioSettings();
	public EntityVFXSettings vfxSettings = new EntityVFXSettings();

	/// <summary>
	/// Obstacles that cut the navmesh while the entity stands on the base.
	/// </summary>
	public GameObject navMeshObstacleGroup;

	[Header("Trap")]
	public GameObject[] armedTrapObjects = new GameObject[0];
	public GameObject[] disarmedTrapObjects = new GameObject[0];

	private Transform trans;

	public Transform Trans
	{
		get
		{
			if (trans == null)
			{
				trans = transform;
			}
			return trans;
		}
	}

	/// <summary>
	/// Transform of the blob shadow renderer, or null without one.
	/// </summary>
	public Transform BlobShadowTransform
	{
		get { return rendererSettings.blobShadowRenderer != null ? rendererSettings.blobShadowRenderer.transform : null; }
	}

	/// <summary>
	/// The main renderer and the other renderers that are set.
	/// </summary>
	public IEnumerable<Renderer> AllRenderers
	{
		get
		{
			if (rendererSettings.mainRenderer != null)
			{
				yield return rendererSettings.mainRenderer;
			}
			if (rendererSettings.otherRenderers != null)
			{
				foreach (Renderer renderer in rendererSettings.otherRenderers)
				{
					if (renderer != null)
					{
						yield return renderer;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the armed objects of a trap and hides the disarmed ones, or the other way round.
	/// </summary>
	public void SetupTrapVisualState(bool isArmed)
	{
		SetActive(armedTrapObjects, isArmed);
		SetActive(disarmedTrapObjects, !isArmed);
	}

	private static void SetActive(GameObject[] objects, bool active)
	{
		if (objects == null)
		{
			return;
		}
		foreach (GameObject go in objects)
		{
			if (go != null)
			{
				go.SetActive(active);
			}
		}
	}
}
