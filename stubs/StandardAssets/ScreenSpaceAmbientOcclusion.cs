// Stand-in for Unity Standard Assets' image effect UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion:
// a camera component that CameraController holds and switches off. The stand-in draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenSpaceAmbientOcclusion : MonoBehaviour
	{
	}
}
