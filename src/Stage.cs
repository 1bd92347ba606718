/*
 * Release stages from DEV (0) to DEMO (3), in declaration order.
 */
using UnityEngine;

public enum Stage
{
	DEV,
	STABLE,
	PRODUCTION,
	DEMO
}
