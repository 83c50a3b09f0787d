using UnityEngine;

//Used as a simple bullet hit receiver
public class BulletHitGeneric : MonoBehaviour, IBulletReceiver
{
	/// <summary>
	/// Empty on purpose; it only marks the collider as a bullet receiver.
	/// </summary>
	public void BulletHit(RaycastHit hitInfo, Bullet bullet)
	{
	}
}
