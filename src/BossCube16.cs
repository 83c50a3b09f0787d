/*
 * Boss cube that shuttles between two endpoints and answers each laser hit with a downward fan of
 * eight bullets. Movement steers toward the current endpoint with acceleration limited per step,
 * and on arrival it picks the other endpoint, slightly raised. Bullets taken from the shared pool
 * are tracked until they report removal, and any still alive are destroyed on Reset. The base
 * class handles damage fading after each move step.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCube16 : BossCube {
	public AudioSource shootSound;
	
	public bool startMoveRight;
	public float speed;
	public float accel;
	public GameObject leftPos;
	public GameObject rightPos;
	
	private Vector3 target;
	
	private Vector3 currentVelocity;
	
	private bool movingRight;
	
	private float aliveTimer = 0.0f;
	
	public float allowShootDistance = 55.0f;
	
	public BulletCollection bulletCollection;

	private List<BulletBossBullet> activeBullets = new List<BulletBossBullet>();
	
	// Use this for initialization
	void Start () 
	{
		// The first endpoint follows startMoveRight.
		movingRight = startMoveRight;
		if(startMoveRight)
		{
			target = rightPos.transform.position;
		}
		else
		{
			target = leftPos.transform.position;
		}
		
		GetComponent<BeatListener>().onBeat += OnBeatListener;
	
		base.Start();
	}
	
	public override void LaserHit(Weapon laser)
	{
		base.LaserHit(laser);
		
		// Fires on every laser hit, including those after the first, which the base class
		// otherwise ignores.
		Shoot();
	}
	
	private void OnBeatListener()
	{
	}

	public override void Reset()
	{
		foreach(BulletBossBullet bullet in activeBullets)
		{
			// Tracked bullets may already be destroyed objects, and Unity's bool check skips
			// those.
			if(bullet)
			{
				bullet.DestroyBullet();
			}
		}
		activeBullets.Clear();
		
		// Reactivation happens before base.Reset, which also restores isStarted from startActive.
		if(startActive)
		{
			gameObject.SetActive(true);
		}
	
		base.Reset();
	}
	
	public void Shoot()
	{
		shootSound.Play();
	
		List<Vector3> directions = new List<Vector3>();
		// The directions come in mirrored pairs, each with y of -1 before normalising. An x of 1
		// gives a 45 degree diagonal and 1.75 gives the widest shot.
		directions.Add(new Vector3(-0.15f, -1, 0).normalized);
		directions.Add(new Vector3(0.15f, -1, 0).normalized);
		directions.Add(new Vector3(-0.5f, -1, 0).normalized);
		directions.Add(new Vector3(0.5f, -1, 0).normalized);
		directions.Add(new Vector3(-1f, -1, 0).normalized);
		directions.Add(new Vector3(1f, -1, 0).normalized);
		directions.Add(new Vector3(-1.75f, -1, 0).normalized);
		directions.Add(new Vector3(1.75f, -1, 0).normalized);
		
		foreach(Vector3 dir in directions)
		{
			GameObject newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
			newBullet.transform.position = transform.position;
			newBullet.GetComponent<BulletBossBullet>().InitializeBullet(dir);
			// Removing the handler before adding it keeps a single subscription when a pooled
			// bullet is reused.
			newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
			newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
			activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
		}
	}
	
	private void BulletRemoved(BulletBossBullet bullet)
	{
		// Keeps the list limited to live bullets, so Reset only touches bullets that are still
		// out.
		activeBullets.Remove(bullet);
	}
	
	private void UpdateMove()
	{
		Vector3 dirTo = target - transform.position;
	
		Vector3 targetVelocity = dirTo.normalized * speed;
		Vector3 velocityChange = targetVelocity - currentVelocity;
		
		float velChangeMagnitude = velocityChange.magnitude;
		// Velocity moves toward speed times the direction to the target, changing by at most accel
		// per second. With accel 8 and a 0.02 s step, it changes by at most 0.16.
		float desiredVelChangeMagnitude = accel * Time.deltaTime;
		if(desiredVelChangeMagnitude > velChangeMagnitude)
		{
			// Capping at the remaining difference lands exactly on the target velocity instead of
			// overshooting.
			desiredVelChangeMagnitude = velChangeMagnitude;
		}
		currentVelocity = currentVelocity + velocityChange.normalized * desiredVelChangeMagnitude;
		
		// Within 0.5 units of the target the cube turns round, aiming 0.2 to 0.3 units above the
		// opposite endpoint.
		if(dirTo.magnitude < 0.5f)
		{
			movingRight = !movingRight;
			if(movingRight)
			{
				target = rightPos.transform.position + (new Vector3(0, Random.Range(0.2f, 0.3f), 0));
			}
			else
			{
				target = leftPos.transform.position + (new Vector3(0, Random.Range(0.2f, 0.3f), 0));
			}
		}
		
		transform.position = transform.position + currentVelocity * Time.deltaTime;
	}

	void FixedUpdate()
	{
		aliveTimer += Time.deltaTime;
	
		UpdateMove();
		// Movement continues while damaged, so the cube keeps drifting as it fades.
		base.FixedUpdate();
	}

	void Update()
	{
	}
}
