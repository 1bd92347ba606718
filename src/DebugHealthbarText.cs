/*
 * Shows the followed entity's current and maximum life as text when debugging health bars. The
 * object hides itself in Awake.
 */
using UnityEngine;
using TMPro;
using Core.InGameModels;

public class DebugHealthbarText : MonoBehaviour {
    public static bool enableDebug = false;

    [HideInInspector]
    public Entity entityToFollow;
    public TextMeshProUGUI text;

    void Awake () {
        gameObject.SetActive(false);
    }
	
	void Update () {
        if (entityToFollow != null)
        {
            // The "#.##" format prints 12.345 as 12.35 and a zero value as an empty string.
            text.text = entityToFollow.Life.ToString("#.##") + "/" + entityToFollow.MaxLife.ToString("#.##");
        }
	}
}
