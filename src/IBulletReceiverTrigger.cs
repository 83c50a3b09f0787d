/*
 * Same hit callback signature as IBulletReceiver, but declared as a separate interface.
 */
using UnityEngine;

public interface IBulletReceiverTrigger
{	
	void BulletHit(RaycastHit hitInfo, Bullet bullet);
}
