/*
 * Boss cube with two phases. Before evolving, it hovers in a small box around its start position
 * and fires two diagonal bullets on each beat of its own BeatListener; a laser hit then damages it
 * through the base class and raises finalCubeHit. After Evolve, it swings between two boundaries
 * on move beats while spinning, lobs bombs toward the player on one beat listener and detonates
 * them all on another. In that phase the first hit raises hit, sprays six bullets and darkens the
 * cube, and only the second hit damages it. Reset and BossFightEnded destroy every tracked bullet
 * and bomb.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossCube4 : BossCube
{
	public delegate void Cube4Event(BossCube4 cube);
	/// <summary>
	/// Raised when a hit lands before the cube has evolved.
	/// </summary>
	public event Cube4Event finalCubeHit;
	
	public event Cube4Event evolvedEvent;
	
	public BossGfx previousBossGfx;
	
	public Transform startPosTransform;
	
	public Transform leftEvolvedBoundary;
	public Transform rightEvolvedBoundary;
	
	public BeatListener evolvedShootBeatListener;
	public BeatListener explodeListener;
	public BeatListener moveListener;
	
	public AudioSource evolvedShootSound;
	
	public float speed;
	public float accel;
	
	public AudioSource shootSound;

	public BulletCollection bulletCollection;

	private Vector3 target;
	
	private Vector3 currentVelocity;
	
	private Vector3 startPosition;
	
	/// <summary>
	/// Captured in Start. Reset restores it, and damage shrinking keeps its z.
	/// </summary>
	private Vector3 startLocalScale;
	
	/// <summary>
	/// Set by the first hit after evolving; the next hit is the one that damages the cube.
	/// </summary>
	private bool evolvedIsHit = false;
	
	private bool evolved = false;
	
	private float evolvedTimer = 0.0f;
	
	private float evolvedDamageTimer = 0.0f;
	
	private List<BulletBossBullet> activeBullets = new List<BulletBossBullet>();
	
	private List<BulletBomb> bombs = new List<BulletBomb>();
	
	public bool sprayShotWhenDamaged = true;
	
	// Use this for initialization
	void Start ()
	{
		// Without a preceding graphic, the cube starts only through startActive or WaveStarted.
		if(previousBossGfx)
		{
			previousBossGfx.transformFinished += StartCube;
		}
		
		GetComponent<BeatListener>().onBeat += Shoot;
		evolvedShootBeatListener.onBeat += EvolvedShoot;
		explodeListener.onBeat += ExplodeBombs;
		moveListener.onBeat += EvolvedMove;
		
		startLocalScale = transform.localScale;
	
		base.Start();
	}
	
	public Vector3 GetCurrentVelocity()
	{
		return currentVelocity;
	}
	
	public override void LaserHit(Weapon laser)
	{	
		if(evolved)
		{	
			if(evolvedIsHit)
			{
				base.LaserHit(laser);
			}
			else
			{
				evolvedIsHit = true;
				// Raises hit without marking the cube damaged, so it keeps moving and shooting
				// bombs.
				SendHitEvent();
				SpawnEvolvedHitBullets();
			}
		}
		else
		{
			base.LaserHit(laser);
		
			if(finalCubeHit != null)
			{
				finalCubeHit(this);
			}
		}
	}
	
	private void SpawnEvolvedHitBullets()
	{
		GameObject newBullet;
		
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		// Six bullets in all: three go down-left, straight down and down-right, and three go
		// up-left, straight up and up-right.
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1, -1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
	
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(0, -1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
	
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1, -1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
		
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1, 1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
		
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(0, 1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
		
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1, 1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
	}
	
	private void StartCube()
	{
		Vector3 newPos = startPosTransform.position;
		// Flattening z puts the cube on the gameplay plane, and startPosition anchors both the
		// hover targets and Reset.
		newPos.z = 0;
		startPosition = newPos;
		transform.position = newPos;
		// A target equal to the position gives zero steering. Being under 0.4 units away, it also
		// makes UpdateMove pick a hover target on the next step.
		target = transform.position;
	
		base.StartCube();
	}
	
	public void Evolve()
	{	
		// The target is chosen before evolved is set, so the cube first heads for the boundary
		// farther from it.
		SetEvolvedMoveTarget(1);
		
		evolved = true;
		evolvedTimer = 0.0f;
		
		evolvedEvent(this);
	}
	
	private void Enable()
	{
	}
	
	public override void Reset()
	{
		transform.position = startPosition;
		transform.localScale = startLocalScale;
		currentVelocity = Vector3.zero;
		
		// The cube stays inactive until StartCube runs again.
		gameObject.SetActive(false);
		
		evolved = false;
		evolvedTimer = 0.0f;
		evolvedIsHit = false;
		evolvedDamageTimer = 0.0f;
		
		uniqueMaterial.color = Color.white;
		
		currentVelocity = Vector3.zero;
		
		transform.localRotation = Quaternion.identity;
		
		// Bullets are destroyed before base.Reset, and the lists are cleared so stale references
		// are not kept.
		foreach(BulletBossBullet bullet in activeBullets)
		{
			if(bullet)
			{
				bullet.DestroyBullet();
			}
		}
		
		foreach(BulletBomb bullet in bombs)
		{
			bullet.DestroyBullet();
		}
		
		activeBullets.Clear();
		bombs.Clear();
	
		base.Reset();
	}
	
	public override void BossFightEnded ()
	{
		foreach(BulletBossBullet bullet in activeBullets)
		{
			if(bullet)
			{
				bullet.DestroyBullet();
			}
		}
		
		foreach(BulletBomb bullet in bombs)
		{
			bullet.DestroyBullet();
		}
		
		activeBullets.Clear();
		bombs.Clear();
		
		base.BossFightEnded ();
	}
	
	private void EvolvedMove()
	{
		if(evolved)
		{
			SetEvolvedMoveTarget(1);
		}
	}
	
	private void ExplodeBombs()
	{
		// Bombs stay in place, without detonating, while the cube is inactive, fading, unstarted
		// or the player is dead.
		if(!gameObject.active || IsFadingOut() || !IsStarted() || Globals.player.GetComponent<MyCharacterController>().IsDead())
		{
			return;
		}
	
		if(evolved)
		{	
			shootSound.Play();

			foreach(BulletBomb bullet in bombs)
			{
				// Each bomb explodes and is then destroyed, and the list is emptied so the next
				// volley starts fresh.
				bullet.Explode();
				bullet.DestroyBullet();
			}
			
			bombs.Clear();
		}
	}
	
	public void EvolvedShoot()
	{
		if(!gameObject.active || IsFadingOut() || !IsStarted())
		{
			return;
		}
	
		// A damaged cube stops shooting while it shrinks away.
		if(IsDamaged())
		{
			return;
		}
	
		if(!evolved)
		{
			return;
		}
		
		evolvedShootSound.Play();
			
		Vector3 dirToPlayer = Globals.player.transform.position - transform.position;
		// Aims halfway between straight down and the player direction, without renormalising. A
		// player due right gives (0.5, -0.5, 0), about 0.71 long.
		Vector3 dir = Vector3.Lerp(new Vector3(0, -1, 0), dirToPlayer.normalized, 0.5f);
		
		GameObject newBullet = bulletCollection.GetNextInactiveBomb().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBomb>().InitializeBomb(dir, this);
		
		bombs.Add(newBullet.GetComponent<BulletBomb>());
	}
	
	public void Shoot()
	{
		if(!gameObject.active || IsFadingOut() || !IsStarted())
		{
			return;
		}
	
		if(IsDamaged())
		{
			return;
		}

		// Regular shots stop once the cube has evolved, and EvolvedShoot takes over.
		if(evolved)
		{
			return;
		}
		
		shootSound.Play();

		GameObject newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(-1, -1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
	
		newBullet = bulletCollection.GetNextInactiveBullet().gameObject;
		newBullet.transform.position = transform.position;
		newBullet.GetComponent<BulletBossBullet>().InitializeBullet(new Vector3(1, -1, 0).normalized);
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved -= BulletRemoved;
		newBullet.GetComponent<BulletBossBullet>().bulletRemoved += BulletRemoved;
		activeBullets.Add(newBullet.GetComponent<BulletBossBullet>());
	}
	
	private void BulletRemoved(BulletBossBullet bullet)
	{
		activeBullets.Remove(bullet);
	}
	
	/// <summary>
	/// Bullets registered here are destroyed together with the cube's own on Reset and
	/// BossFightEnded.
	/// </summary>
	public void AddBullet(BulletBossBullet bullet)
	{
		activeBullets.Add(bullet);
	}
	
	/// <summary>
	/// With a non-negative sign the target is the boundary farther from the cube; with a negative
	/// sign it is the nearer one. Either way x is offset randomly by up to 2.5. Example: with x at
	/// -3 and boundaries at -8 and 8, the distances are 5 and 11, so sign 1 targets around 8.
	/// </summary>
	private void SetEvolvedMoveTarget(float sign)
	{
		float leftDiff = Mathf.Abs(transform.position.x - leftEvolvedBoundary.position.x);
		float rightDiff = Mathf.Abs(transform.position.x - rightEvolvedBoundary.position.x);
		
		if(sign < 0)
		{
			if(leftDiff > rightDiff)
			{
				target = rightEvolvedBoundary.position + new Vector3(Random.Range(-2.5f, 2.5f), 0, 0);
			}
			else
			{
				target = leftEvolvedBoundary.position + new Vector3(Random.Range(-2.5f, 2.5f), 0, 0);
			}
		}
		else
		{
			if(leftDiff < rightDiff)
			{
				target = rightEvolvedBoundary.position + new Vector3(Random.Range(-2.5f, 2.5f), 0, 0);
			}
			else
			{
				target = leftEvolvedBoundary.position + new Vector3(Random.Range(-2.5f, 2.5f), 0, 0);
			}
		}
	}
	
	private void UpdateMove()
	{
		Vector3 dirTo = target - transform.position;
		
		float moveSpeed = speed;
		
		if(evolved)
		{
			evolvedTimer += Time.deltaTime;
			
			float distance = dirTo.magnitude;
			
			// Evolved speed depends on distance. The inner lerp runs from 0.1 at distance 0 to 8
			// at distance 10 or more, and the result is 85% of that plus 15% of speed. With speed
			// 4 and distance 5, the inner value is 4.05 and the speed about 4.04; at distance 0 it
			// is about 0.69.
			moveSpeed = Mathf.Lerp(moveSpeed, Mathf.Lerp(0.1f, 8.0f, Mathf.InverseLerp(0, 10, dirTo.magnitude)), 0.85f);
		}
		Vector3 targetVelocity = dirTo.normalized * moveSpeed;
		Vector3 velocityChange = targetVelocity - currentVelocity;
		
		float velChangeMagnitude = velocityChange.magnitude;
		float desiredVelChangeMagnitude = accel;
		
		if(evolved)
		{
			// Evolved steering uses a fixed 15 units per second squared instead of accel.
			desiredVelChangeMagnitude = 15.0f;
		}
		
		desiredVelChangeMagnitude *= Time.deltaTime;
		if(desiredVelChangeMagnitude > velChangeMagnitude)
		{
			desiredVelChangeMagnitude = velChangeMagnitude;
		}
		
		currentVelocity = currentVelocity + velocityChange.normalized * desiredVelChangeMagnitude;
	
		if(dirTo.magnitude < 0.4f && !evolved)
		{
			// New hover targets fall within 0.5 of the start in x, and from 0.5 below to 0.25
			// above it in y.
			target = new Vector3(Random.Range(startPosition.x-0.5f, startPosition.x+0.5f), Random.Range(startPosition.y-0.5f, startPosition.y+0.25f), 0);
		}
		
		transform.position = transform.position + currentVelocity * Time.deltaTime;
		
		if(evolved)
		{
			// Spins about z at 180 degrees per second.
			transform.Rotate(new Vector3(0,0,180.0f * Time.deltaTime));
		}
	}
	
	private void UpdateDamaged()
	{
		evolvedDamageTimer = Mathf.Min(1.0f, evolvedDamageTimer + Time.deltaTime * 1.0f);
	
		// The colour reaches black after half a second, and the timer holds at 1.
		uniqueMaterial.color = Color.Lerp(Color.white, Color.black, evolvedDamageTimer * 2.0f);
	
		if(evolvedDamageTimer >= 1.0f)
		{
			evolvedDamageTimer = 1.0f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Darkening runs only between the first evolved hit and the hit that damages the cube.
		if(evolvedIsHit && !IsDamaged())
		{
			UpdateDamaged();
		}
		
		// An unstarted cube switches itself off and returns only when StartCube activates it.
		if(!isStarted)
		{
			gameObject.SetActive(false);
			return;
		}
		
		if(IsDamaged())
		{
			Vector3 scale = startLocalScale;
			// x and y shrink from 1 to nearly zero over the first sixth of damageTimer; at 0.1 the
			// scale is about 0.4.
			scale.x = Mathf.Lerp(1.0f, 0.00001f, damageTimer * 6.0f);
			scale.y = Mathf.Lerp(1.0f, 0.00001f, damageTimer * 6.0f);
			transform.localScale = scale;
		}
	
		UpdateMove();
		
		// Calling the base FixedUpdate here advances the damage fade from the frame loop as well
		// as from the physics step.
		FixedUpdate();
	}
}
