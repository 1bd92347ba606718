/*
 * Caches the Transforms of this object and its descendants active at Awake, then reactivates each
 * of them whenever the component is enabled.
 */
using UnityEngine;

public class ActiveSelf : MonoBehaviour {
	Transform[] childs;
	// Use this for initialization
	void Awake () {

			childs = GetComponentsInChildren<Transform> ();
		
	}
	
	void OnEnable () {
		for (int i =0; i < childs.Length; i++) {
			childs[i].gameObject.SetActive(true);
		}
		print (childs.Length + "@@@@@@@");
	}
}
