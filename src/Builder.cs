/*
 * A two-value enum naming which builder produced a build, JENKINS (0) or LOCAL (1).
 */
using UnityEngine;

public enum Builder {
	JENKINS,
	LOCAL
}
