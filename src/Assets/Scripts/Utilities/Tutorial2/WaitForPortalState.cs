using System;
using System.Collections;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// Waits until the battle's portal comes to the given state. The portal starts Invisible, so
	/// the state counts only once it is reached by a change: either a change to it is seen, or the
	/// portal is seen in another state first.
	/// </summary>
	[Serializable]
	public class WaitForPortalState : Task
	{
		public PortalState portalState;

		public WaitForPortalState(PortalState portalState)
		{
			this.portalState = portalState;
		}

		public IEnumerator Run(Action onTaskDone = null)
		{
			while (DestroyableSingleton<PortalController>.instance == null)
			{
				yield return null;
			}

			PortalController portal = DestroyableSingleton<PortalController>.instance;
			bool isReached = false;
			Action<PortalState, PortalState> onStateChange = (oldState, newState) =>
			{
				if (newState == portalState)
				{
					isReached = true;
				}
			};
			portal.onPortalStateChange += onStateChange;

			bool wasInOtherState = portal.State != portalState;
			while (!isReached)
			{
				if (portal.State != portalState)
				{
					wasInOtherState = true;
				}
				else if (wasInOtherState)
				{
					break;
				}

				yield return null;
			}

			portal.onPortalStateChange -= onStateChange;
			onTaskDone?.Invoke();
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(this);
		}
	}
}
