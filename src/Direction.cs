/*
 * Redirects player reflection bullets: a hit pauses the bullet for 0.2 seconds, then sends it
 * along this object's right axis from 0.55 units out. Hit bullets are tracked with countdowns and
 * dropped when they expire.
 */
using UnityEngine;
using System.Collections.Generic;

public class Direction : MonoBehaviour, IBulletReceiver {

	const float travelTime = 0.2f;
	
	List<PlayerReflectionBullet> bullets = new List<PlayerReflectionBullet>();
	Dictionary<PlayerReflectionBullet, float> bulletTimers = new Dictionary<PlayerReflectionBullet, float>();

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void Hit(PlayerReflectionBullet bullet) {
		bullets.Add(bullet);
		// Dictionary.Add throws if the same bullet is hit again while still tracked.
		bulletTimers.Add(bullet, travelTime);
		
		Vector3 dir = transform.right;
		bullet.PauseAndChangeDirection(travelTime, transform.position+dir*0.55f, dir);
	}
	
	public void BulletHit(RaycastHit hitInfo, Bullet bullet) {
		PlayerReflectionBullet b = bullet as PlayerReflectionBullet;
		if (b) {
			Hit(b);	
		}
	}
	
	void FixedUpdate() {
		List<PlayerReflectionBullet> toBeRemoved = new List<PlayerReflectionBullet>();
		
		foreach(PlayerReflectionBullet bullet in bullets) {
			bulletTimers[bullet] -= Time.deltaTime;

			if (bulletTimers[bullet] <= 0) {
				toBeRemoved.Add(bullet);
			}
		}
		
		// Removal runs after the loop because changing a list while enumerating it throws.
		foreach(PlayerReflectionBullet bullet in toBeRemoved) {
			bullets.Remove(bullet);
			bulletTimers.Remove(bullet);
		}		
	}
}
