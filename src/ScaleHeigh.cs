/*
 * Component whose Start and Update bodies are empty, so it adds no behaviour at runtime.
 */
using UnityEngine;

public class ScaleHeigh : MonoBehaviour
{
	void Start()
    {
		
	}
	
	void Update()
    {
		
	}
}
