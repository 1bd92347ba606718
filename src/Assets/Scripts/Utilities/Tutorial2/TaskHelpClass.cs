using System;
using UIPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Lookups the tutorial tasks share: the first UI element, among those active in the
	/// hierarchy, that a selector accepts; null when there is none yet.
	/// </summary>
	public static class TaskHelpClass
	{
		public static RectTransform GetActiveRectTransform(Func<RectTransform, bool> selector)
		{
			return GetActive(selector);
		}

		public static InteractableElement GetActiveInteractableElement(Func<InteractableElement, bool> selector)
		{
			return GetActive(selector);
		}

		private static T GetActive<T>(Func<T, bool> selector) where T : Component
		{
			T[] candidates = Object.FindObjectsOfType<T>();
			for (int i = 0; i < candidates.Length; i++)
			{
				if (candidates[i].gameObject.activeInHierarchy && selector(candidates[i]))
				{
					return candidates[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Names from the root down to the transform, joined by '/', e.g.
		/// "GUIGameplay/Canvas/Root/HUD/BottomPart/Mana".
		/// </summary>
		public static string FullHierachyName(this Transform transform)
		{
			string name = transform.name;
			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
			{
				name = parent.name + "/" + name;
			}

			return name;
		}
	}
}
