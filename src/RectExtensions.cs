/*
 * Rect is a struct, so each Offset shifts a copy and returns it, leaving the caller's rect
 * unchanged.
 */
using UnityEngine;

public static class RectExtensions
{
	public static Rect Offset(this Rect vec, float x) {
		vec.x += x;
		return vec;
	}
	
	public static Rect Offset(this Rect vec, Vector2 offset) {
		vec.x += offset.x;
		vec.y += offset.y;
		return vec;
	}
}
