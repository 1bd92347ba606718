/*
 * On start, forces a garbage collection, then loads the scene named by sceneName.
 */
using UnityEngine;

public class AutoSceneSwap : MonoBehaviour {

    public string sceneName;

	// Use this for initialization
	void Start () {
        System.GC.Collect();
        Debug.Log("AutoSceneSwap to " + sceneName);
        Application.LoadLevel(sceneName);
	}
}
