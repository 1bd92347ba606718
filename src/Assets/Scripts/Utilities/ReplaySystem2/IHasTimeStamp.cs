/*
 * Lets any implementing type expose a single read-only float Time value.
 */
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2
{
	public interface IHasTimeStamp
    {
		float Time
        {
			get;
		}
	}
}
