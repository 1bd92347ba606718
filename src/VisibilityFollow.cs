using UnityEngine;

/// <summary>
/// Shows this object's renderers only while the target renderer is shown (enabled on an active
/// object), so an attached part appears and disappears together with its target.
/// </summary>
public class VisibilityFollow : MonoBehaviour
{
	public Renderer target;

	private Renderer[] renderers;

	private void Awake()
	{
		renderers = GetComponentsInChildren<Renderer>(true);
	}

	private void LateUpdate()
	{
		bool visible = target != null && target.enabled && target.gameObject.activeInHierarchy;

		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null && renderers[i] != target)
			{
				renderers[i].enabled = visible;
			}
		}
	}
}
