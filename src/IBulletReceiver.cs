/*
 * Receives a Bullet together with the RaycastHit that records where it struck.
 */
using UnityEngine;

public interface IBulletReceiver
{
	void BulletHit(RaycastHit hitInfo, Bullet bullet);
}
