/*
 * On Awake, reparents the assigned icon container under the first GUICardBase found on this object
 * or its children.
 */
using UnityEngine;

// -----------------------------------------------------------------

public class EvolveUnitIconToCardBaseAttacher : MonoBehaviour
{
	public Transform unitTypeIconContainer;

	// -----------------------------------------------------------------

	void Awake()
	{
		GUICardBase cardBase = GetComponentInChildren<GUICardBase>();
		unitTypeIconContainer.SetParent(cardBase.transform);
	}
}
