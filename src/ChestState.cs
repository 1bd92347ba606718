/*
 * Chest states: two settled states and two transitional ones, with Closed as zero.
 */
using UnityEngine;

public enum ChestState
{
	Closed, 
	Closing,
	Opened,
	Opening,
}
