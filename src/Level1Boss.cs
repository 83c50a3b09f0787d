/*
 * A three-phase boss whose behaviour is driven by MyState, advanced every physics step once
 * StartBoss unpauses it. Timed actions are deferred to the next global beat. In Idle, a per-phase
 * script counts shootTimer down through a fixed series of shots and hops, then asks for a run. The
 * beat handler starts the run, which lasts until WallHit stuns the boss and exposes the weak
 * point. A weak-point hit leads to Damaged or Dying; otherwise, when the stun ends, the next beat
 * recovers it to Idle facing the other way. State changes are sent as events to each PlayMakerFSM
 * on the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level1Boss : GroundbasedController, IBulletOwner {

	public GameObject gfxObject;
	public GameObject weakPointObject;
	public GameObject spawnPosition;
	public GameObject eye;
	public GameObject resetPosition;
	public GameObject weakPointHitSound, hitWallSound, shootBulletSound;

	enum MyState {
		Initial,
		Idle,
		WallStunned,
		RunLeft,
		RunRight,
		Damaged,
		Dying
	}

	private const float damagedTime = 3.0f;
	private const float deathTime = 4.0f;
	private const float shootDelayTime = 0.5f;

	public float runSpeed = 5.0f;

	private Vector3 moveDirection;
	private float jumpTimer;
	private float timer;

	/// <summary>
	/// -1 faces left and 1 faces right; UpdateFacing turns the body 180 degrees about y when facing
	/// is 1.
	/// </summary>
	private float facing = -1;

	private int currentBossPhase = 0;
	private Color startColor;
	private Color weakPointStartColor;

	private MyState myState = MyState.Initial;

	private bool weakPointActive = false;

	private bool playWallHitSoundOnBeat = false;
	private bool startRunOnNextBeat = false;
	private bool shootOnNextBeat = false;
	private bool recoverOnNextBeat = false;
	private bool paused = true;

	private int shotCounter = 0;

	private List<PlayerReflectionBullet> activeBullets = new List<PlayerReflectionBullet>();
	private PlayerReflectionBullet syncThisBullet;

	private float shootDelay;
	private bool shootDelayActive;
	private bool waitToStartShoot = true;

	private float shootTimer;

	// Use this for initialization
	void Start () {
		Globals.beatMaster.onBeat += HandleGlobalsbeatMasteronBeat;
		timer = damagedTime;
		startColor = gfxObject.renderer.material.color;
		weakPointStartColor = weakPointObject.renderer.material.color;
	}

	/// <summary>
	/// Leaves the boss paused at the reset point with all bullets destroyed; StartBoss must run
	/// again, and it also restores shootTimer.
	/// </summary>
	public void Reset() {
		transform.position = resetPosition.transform.position;
		moveDirection = new Vector3();
		rigidbody.velocity = new Vector3();
		myState = MyState.Initial;
		currentBossPhase = 0;
		facing = -1;
		weakPointActive = false;
		shotCounter = 0;
		waitToStartShoot = false;
		shootDelayActive = false;
		shootOnNextBeat = false;
		playWallHitSoundOnBeat = false;
		recoverOnNextBeat = false;
		foreach (PlayerReflectionBullet bullet in activeBullets) {
			GameObject.Destroy(bullet.gameObject);
		}
		activeBullets.Clear();
		paused = true;
        
		gfxObject.renderer.material.color = startColor;
	}

	public void CollectBullet(PlayerReflectionBullet bullet) {
		activeBullets.Remove(bullet);
		bullet.RemoveBullet(false);
	}

	public GameObject GetGameObject() {
		return gameObject;
	}

	/// <summary>
	/// Acts only while the weak point is exposed by a wall stun. Hits in phases 0 and 1 advance the
	/// phase and enter Damaged; the hit in phase 2 enters Dying, so three exposed hits kill the
	/// boss.
	/// </summary>
	public void WeakspotHit() {
		if (weakPointActive) {
			foreach (AudioSource source in weakPointHitSound.GetComponents<AudioSource>()) {
				source.Play ();
			}
			if (currentBossPhase < 2) {
				myState = MyState.Damaged;
				timer = damagedTime;
				weakPointActive = false;
				currentBossPhase++;
			} else {
				myState = MyState.Dying;
				timer = deathTime;
			}
			foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
	        {
		        fsm.Fsm.Event("_WeakPointHit");
	        }
			weakPointActive = false;
			// A recovery already flagged by the stun would otherwise end the damage on the beat.
			recoverOnNextBeat = false;
		}
	}

	public void StartBoss() {
		paused = false;
		shootTimer = 4.0f;
		myState = MyState.Idle;
	}

	/// <summary>
	/// The knockback goes up 7.5 and backward 3 against the facing. jumpTimer 0.25 stops UpdateMove
	/// from overwriting this velocity while grounded. The stun then lasts damagedTime, 3 seconds.
	/// </summary>
	public void WallHit() {
		myState = MyState.WallStunned;
		moveDirection.y = 7.5f;
		moveDirection.x = -facing * 3.0f;
		transform.position = transform.position + transform.up * 0.3f;
		jumpTimer = 0.25f;
		timer = damagedTime;
		weakPointActive = true;
		playWallHitSoundOnBeat = true;
		foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
	        fsm.Fsm.Event("_WallHit");
        }
	}

	private void StartRun() {
		if (facing < 0) {
			myState = MyState.RunLeft;
		} else if (facing > 0) {
			myState = MyState.RunRight;
		}
		shotCounter = 0;
		foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
	        fsm.Fsm.Event("_StartRun");
        }
	}

	/// <summary>
	/// Runs once per global beat and applies the flags set during physics steps, so runs, shots,
	/// the wall sound and recovery all land on a beat.
	/// </summary>
	private void HandleGlobalsbeatMasteronBeat (int index)
	{
		if (waitToStartShoot) {
			// The idle countdown can restart only on beats 0, 4, 8 or 12.
			if (index == 0 || index == 4 || index == 8 || index == 12)
				waitToStartShoot = false;
		}
		if (startRunOnNextBeat) {
			if (myState == MyState.Idle) {
				StartRun();
			} else if (myState == MyState.Initial) {
				myState = MyState.RunLeft;
			}
			startRunOnNextBeat = false;
		}
		if (shootOnNextBeat) {
			shootOnNextBeat = false;
			SpawnBullet();
		}
		if (playWallHitSoundOnBeat) {
			hitWallSound.audio.Play();
			playWallHitSoundOnBeat = false;
		}
		if (recoverOnNextBeat) {
			recoverOnNextBeat = false;
			myState = MyState.Idle;
			shootTimer = 2.5f;
			waitToStartShoot = true;
			weakPointActive = false;
			facing = -facing;
			// Logic after wall hit ends 
			foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
	        {
		        fsm.Fsm.Event("_Recovered");
	        }
		}
	}

	/// <summary>
	/// When grounded and no hop or knockback is active, velocity becomes ground velocity plus the
	/// run speed, with a slope component from the forward direction and a push into the ground
	/// against its normal. In the air only x follows the run. While jumpTimer runs, the existing
	/// velocity is kept apart from gravity and the ceiling check.
	/// </summary>
	private void UpdateMove() {
		Vector3 groundVelocity = GetGroundVelocity();

		float wantedVelocity = 0.0f;
		if (myState == MyState.RunLeft) {
			wantedVelocity = -runSpeed;
		} else if (myState == MyState.RunRight) {
			wantedVelocity = runSpeed;
		}
		
		Vector3 forwardDir = GetForwardDir();

		Vector3 collisionPush = Vector3.zero;

		if (noOfGroundCollisions > 0 && jumpTimer <= 0.0f) {
			moveDirection.x = forwardDir.x * wantedVelocity;
			moveDirection = groundVelocity + new Vector3(wantedVelocity, 0.0f, 0.0f);
			moveDirection.y += forwardDir.y * wantedVelocity;
			collisionPush = -new Vector3(bestGroundNormal.x, bestGroundNormal.y, 0.0f);
		} else if (jumpTimer <= 0.0f) {
			moveDirection.x = wantedVelocity;
		}

		if (noOfCeilingCollisions > 0 && moveDirection.y > 0) {
			moveDirection.y = 0.0f;
		}

		if (noOfGroundCollisions == 0) {
			// Gravity of 25 units per second squared, applied only without ground contact.
			moveDirection.y += -25.0f * Time.deltaTime;
		}

		this.rigidbody.velocity = moveDirection + collisionPush * 1f;
	}

	private void UpdateDamaged() {
		float wantedEmissionValue = Mathf.InverseLerp(0.0f, damagedTime, this.timer);
		// Doubling the blend keeps the body fully red until the timer falls below 1.5 seconds,
		// then fades: at 0.75 seconds the blend is 0.5, halfway.
		Color startBody = Color.Lerp(startColor, Color.red, wantedEmissionValue * 2);
		gfxObject.renderer.material.color = startBody;
		if (wantedEmissionValue <= 0.0f) {
			this.myState = MyState.Idle;
			shootTimer = 2.5f;
			shotCounter = 0;
			waitToStartShoot = true;
			// Recovery from damage also turns the boss around and waits for a quarter-bar beat
			// before the shot countdown resumes.
			facing = -facing;
		}
	}

	private void UpdateFacing() {
		if (facing == 1) {
			Vector3 wantedrot = this.transform.rotation.eulerAngles;
			wantedrot.y = 180.0f;
			this.transform.rotation = Quaternion.Euler(wantedrot);
		} else {
			Vector3 wantedrot = this.transform.rotation.eulerAngles;
			wantedrot.y = 0.0f;
			this.transform.rotation = Quaternion.Euler(wantedrot);
		}
	}

	private void UpdateWeakPointGfx() {
		if (weakPointActive) {
			weakPointObject.renderer.material.color = weakPointStartColor;
		} else {
			weakPointObject.renderer.material.color = Color.Lerp(weakPointStartColor, startColor, 0.75f);
		}
	}

	private void UpdateWallStunned() {
		if (timer <= 0.0f) {
			// Stays set each step after the stun expires until the beat handler consumes it.
			recoverOnNextBeat = true;
		}
	}

	private void Jump(float force) {
		moveDirection.y = force;
		jumpTimer = 0.25f;
	}

	private void SpawnBullet() {
		// Loads the bullet prefab and fires it along the facing from spawnPosition; it is synced
		// to the grid now and once more on the next physics step.
		GameObject go = Instantiate(Resources.Load("Prefabs/PlayerReflectionBullet")) as GameObject;
		PlayerReflectionBullet bullet = go.GetComponent<PlayerReflectionBullet>();
		Vector3 position = this.spawnPosition.transform.position;
		Vector3 direction = Vector3.right * facing;
		bullet.SpawnBullet(position, direction, PlayerReflectionBullet.BallType.World, this);
		bullet.SyncToGrid();
		activeBullets.Add(bullet);
		syncThisBullet = bullet;
	}

	/// <summary>
	/// Starts only the eye charge; UpdateShootDelay flags the shot after 0.5 seconds and the next
	/// beat spawns it.
	/// </summary>
	private void Shoot() {
		shootDelay = shootDelayTime;
		shootDelayActive = true;
		shootBulletSound.audio.Play();
	}

	/// <summary>
	/// Phase 0: after the initial wait of 4 seconds (2.5 after recovery) one hop, then a run
	/// request 0.75 seconds later, repeated each step until a beat starts the run.
	/// </summary>
	private void UpdateIdle1() {
		if (shootTimer <= 0.0f && shotCounter < 1) {
			shotCounter++;
			Jump(5.0f);
			shootTimer = 0.75f;
		} else if (shootTimer <= 0.0f  && shotCounter == 1) {
			startRunOnNextBeat = true;
		}
	}

	/// <summary>
	/// Phase 1 script, each timer being the wait after its action: shot then 5, shot then 1, shot
	/// then 4, hop then 0.75, then a run request.
	/// </summary>
	private void UpdateIdle2() {
		if (shootTimer <= 0.0f && shotCounter < 4) {
			if (shotCounter == 0) {
				Shoot();
				shootTimer = 5.0f;
			} else if (shotCounter == 1) {
				Shoot();
				shootTimer = 1.0f;
			} else if (shotCounter == 2) {
				Shoot();
				shootTimer = 4.0f;
			} else {
				Jump(5.0f);
				shootTimer = 0.75f;
			}
			
			shotCounter++;
		}
		if (shootTimer <= 0.0f && shotCounter == 4) {
			startRunOnNextBeat = true;
		}
	}

	/// <summary>
	/// Phase 2 script: shot then 1, high hop then 0.1, shot then 3, high hop then 0.1, shot then
	/// 1.1, shot then 4.5, hop then 0.75, then a run request.
	/// </summary>
	private void UpdateIdle3() {
		if (shootTimer <= 0.0f && shotCounter < 7) {
			if (shotCounter == 0) {
				Shoot();
				shootTimer = 1.0f;
			} else if (shotCounter == 1) {
				Jump(8.0f);
				shootTimer = 0.1f;
			} else if (shotCounter == 2) {
				Shoot();
				shootTimer = 3.0f;
			} else if (shotCounter == 3) {
				Jump(8.0f);
				shootTimer = 0.1f;
			} else if (shotCounter == 4) {
				Shoot();
				shootTimer = 1.1f;
			} else if (shotCounter == 5) {
				Shoot();
				shootTimer = 4.5f;
			} else if (shotCounter == 6) {
				Jump(5.0f);
				shootTimer = 0.75f;
			}
			
			shotCounter++;
		}
		if (shootTimer <= 0.0f && shotCounter == 7) {
			startRunOnNextBeat = true;
		}
	}

	private void UpdateIdle() {
		if (!waitToStartShoot) {
			shootTimer -= Time.deltaTime;
		}
		if (currentBossPhase == 0) {
			UpdateIdle1();
		} else if(currentBossPhase == 1) {
			UpdateIdle2();
		} else {
			UpdateIdle3();
		}
	}

	private void UpdateDying() {
		// Blend = (timer + 0.5) / 4, clamped. At timer 4 the body is red, at 1.5 it is halfway to
		// black, and at 0 it is 87.5% black when the boss is destroyed.
		float wantedEmissionValue = Mathf.InverseLerp(0.0f, deathTime, this.timer + 0.5f);
		Color startBody = Color.Lerp(Color.red, Color.black, 1-wantedEmissionValue);
		gfxObject.renderer.material.color = startBody;
		weakPointObject.renderer.material.color = startBody;
		if (timer <= 0.0f) {
			foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
	        {
		        fsm.Fsm.Event("_BossDied");
	        }
			GameObject.Destroy(gameObject);
		}
	}

	private void UpdateShootDelay() {
		shootDelay -= Time.deltaTime;
		float alpha = Mathf.InverseLerp(0.0f, shootDelayTime, shootDelay);
		// The eye fades from white at the start of the charge to grey at its end; alpha clamps at
		// 0, so it stays grey afterwards.
		this.eye.renderer.material.color = Color.Lerp(Color.grey, Color.white, alpha);
		if (shootDelayActive && shootDelay <= 0.0f) {
			shootOnNextBeat = true;
			shootDelayActive = false;
		}
	}

	void FixedUpdate () {
		if (paused) {
			return;
		}
		// The bullet spawned on the last beat is synced once more here and then released.
		if (syncThisBullet) {
			syncThisBullet.SyncToGrid();
			syncThisBullet = null;
		}

		// Timers count down before the state updates read them, so a state sees its time already
		// reduced for this step.
		jumpTimer -= Time.deltaTime;
		this.timer -= Time.deltaTime;

		UpdateFacing();
        UpdateWeakPointGfx();
		UpdateMove();
		UpdateShootDelay();


		if (myState == MyState.Initial) {
			UpdateIdle();
		} else if (myState == MyState.Idle) {
			UpdateIdle();
		} else if (myState == MyState.WallStunned) {
			// Run states need no per-step logic; their movement comes from UpdateMove.
			UpdateWallStunned();
		} else if (myState == MyState.RunLeft || myState == MyState.RunRight) {

		} else if (myState == MyState.Damaged) {
			UpdateDamaged();
		} else if (myState == MyState.Dying) {
			UpdateDying();
		}

		// The base update runs last, after this step's velocity is set, and is skipped entirely
		// while paused.
		base.FixedUpdate();
	}
}
