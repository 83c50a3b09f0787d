using UnityEngine;

//Used as a simple bullet hit TRIGGERS receiver
public class BulletHitTriggerGeneric : MonoBehaviour, IBulletReceiverTrigger
{
	/// <summary>
	/// Empty on purpose; marks a trigger collider as a bullet receiver.
	/// </summary>
	public void BulletHit(RaycastHit hitInfo, Bullet bullet)
	{
	}
}
