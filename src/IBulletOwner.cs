/*
 * Takes back a PlayerReflectionBullet and exposes the implementer's own GameObject.
 */
using UnityEngine;

public interface IBulletOwner
{
	void CollectBullet(PlayerReflectionBullet bullet);
	GameObject GetGameObject();
}
