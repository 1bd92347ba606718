/*
 * Each frame advances two timers by animationSpeed, the second running backward, samples three
 * curves with them, and uses the samples to turn both hands, squash the face and move it around a
 * circle.
 */
using UnityEngine;

public class ClockAnimator : MonoBehaviour
{
    public Transform clockFace;
    public Transform handMinutes;
    public Transform handHours;
    public AnimationCurve rotateCurve;
    public AnimationCurve scaleCurve;
    public AnimationCurve moveCurve;

    private float seconds = 0;
    private float moveSeconds = 0;
    private float rotateValue;
    private float scaleValue;
    private float moveValue;


    private float animationSpeed = 3;
    private float moveSpeedMultiplier = -1;
    private float scaleOffset = 0.05f;
    private float moveRange = 3;

    void Update()
    {
        seconds += Time.deltaTime * animationSpeed;
        moveSeconds += Time.deltaTime * animationSpeed * moveSpeedMultiplier;
        rotateValue = rotateCurve.Evaluate(seconds);
        scaleValue = scaleCurve.Evaluate(seconds);
        moveValue = moveCurve.Evaluate(moveSeconds);

        handMinutes.localRotation = Quaternion.Euler(0, 0, -rotateValue * 360);
        // Adds a 30-degree step per whole unit of seconds on top of a twelfth of the minute turn,
        // so at seconds 2.5 the step part is -60.
        handHours.localRotation = Quaternion.Euler(0, 0, (-rotateValue * 360) / 12 - (int)seconds * 30);

        // A curve value of 0.5 gives scale 1; a value of 1 gives x 1.05 and y 0.95.
        clockFace.localScale = new Vector3(1 + (scaleValue - 0.5f) * 2 * scaleOffset, 1 - (scaleValue - 0.5f) * 2 * scaleOffset, 1);
        // Plus PI/2 puts a move value of 0 at the top of the circle, (0, 3).
        clockFace.localPosition = new Vector3(moveRange * Mathf.Cos(moveValue * Mathf.PI * 2 + Mathf.PI / 2f),  moveRange * Mathf.Sin(moveValue * Mathf.PI * 2 + Mathf.PI / 2f) , 0);


    }
}
