/*
 * Puts a RectTransform back at StartPositionX and StartPositionY, keeping its z, every time the
 * object is enabled.
 */
using UnityEngine;

public class ScrollListPositioning : MonoBehaviour
{
    public float StartPositionX;
    public float StartPositionY;

    private RectTransform objectTransform;

    void Awake()
    {
        objectTransform = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        objectTransform.localPosition = new Vector3(StartPositionX, StartPositionY, objectTransform.localPosition.z);
    }
}
