using UnityEngine;

/// <summary>
/// Moves the object back and forth along offset around the local position it had when enabled:
/// position = start + offset * sin(time * speed).
/// </summary>
public class OscilateMoveOverTime : MonoBehaviour
{
	public float speed = 1f;

	public Vector3 offset = new Vector3(0f, 0.5f, 0f);

	private Vector3 startPosition;
	private float phase;

	private void OnEnable()
	{
		startPosition = transform.localPosition;
		phase = 0f;
	}

	private void OnDisable()
	{
		transform.localPosition = startPosition;
	}

	private void Update()
	{
		// The phase advances with the current speed, so a new speed does not make the object jump.
		phase += Time.deltaTime * speed;
		transform.localPosition = startPosition + offset * Mathf.Sin(phase);
	}
}
