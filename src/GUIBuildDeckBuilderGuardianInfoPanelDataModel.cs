/*
 * Empty component whose Start and Update do nothing.
 */
using TMPro;
using UnityEngine;

public class GUIBuildDeckBuilderGuardianInfoPanelDataModel : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
