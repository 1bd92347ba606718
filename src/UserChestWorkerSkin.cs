/*
 * Inspector-set references for the worker prefab: renderer, animator, effect spawn point, and the
 * delay before it vanishes.
 */
using Animations;
using UnityEngine;

public class UserChestWorkerSkin : MonoBehaviour
{
	[Header("Renders")]
	public Renderer mainRenderer;

	[Header("Animation")]
	public GenericRandomAnimator animator;

	public float maxTimePossibleTillDisappear;

	[Header("Others")]
	public Transform middleOfBody;

	public Transform disappearEffect;
}
