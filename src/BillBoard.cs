using UnityEngine;
//This script is used for billboard effect.
//It make the object that need to have the billboard 
//effect always face camera with the same view.

public class BillBoard : MonoBehaviour {

	
	void Start () {

	}

	void Update () {
		// Copying the camera's rotation keeps every billboard parallel to the screen.
		transform.rotation = Camera.main.transform.rotation;
	}
}
