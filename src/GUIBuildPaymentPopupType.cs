/*
 * Kinds of payment popup in the build view, with Confirmation as zero.
 */
using UnityEngine;

public enum GUIBuildPaymentPopupType
{
    Confirmation,
    MissingGold,
    MissingResources,
	SpecialOffer
}
