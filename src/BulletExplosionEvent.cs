/*
 * Delegate for handlers that receive the explosion position and the Bullet that exploded.
 */
using UnityEngine;

public delegate void BulletExplosionEvent(Vector3 pos, Bullet bullet);
