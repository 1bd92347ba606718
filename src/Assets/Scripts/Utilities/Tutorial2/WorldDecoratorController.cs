using System.Collections.Generic;
using Core.InGameModels;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Focuses world objects for the tutorial: a focused object and all its children are moved to
	/// the "TutorialLayer" layer, which is drawn above the tutorial blend. Several objects can be
	/// focused at once; FocusOff puts every one back on its own layers. Registers itself with
	/// TutorialDecorator in Start.
	/// </summary>
	public class WorldDecoratorController : MonoBehaviour
	{
		private readonly Dictionary<GameObject, int> originalLayers = new Dictionary<GameObject, int>();
		private int tutorialLayer;

		public void FocusOn(Entity entity)
		{
			FocusOn(entity.Trans);
		}

		public void FocusOn(Transform target)
		{
			if (target == null)
			{
				return;
			}

			if (tutorialLayer < 0)
			{
				Debug.LogError("WorldDecoratorController: the project has no TutorialLayer layer");
				return;
			}

			foreach (Transform child in target.GetComponentsInChildren<Transform>(true))
			{
				GameObject go = child.gameObject;
				// The first layer seen is the one restored, so focusing twice does not lose it.
				if (!originalLayers.ContainsKey(go))
				{
					originalLayers.Add(go, go.layer);
				}
				go.layer = tutorialLayer;
			}
		}

		public void FocusOff()
		{
			foreach (KeyValuePair<GameObject, int> entry in originalLayers)
			{
				// Objects destroyed while focused (a killed unit) are skipped.
				if (entry.Key != null)
				{
					entry.Key.layer = entry.Value;
				}
			}
			originalLayers.Clear();
		}

		private void Awake()
		{
			tutorialLayer = LayerMask.NameToLayer("TutorialLayer");
		}

		private void Start()
		{
			PersistentSingleton<TutorialDecorator>.instance.SetWorldDecoratorController(this);
		}
	}
}
