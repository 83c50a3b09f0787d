/*
 * A floating laser weapon: a living player touching its trigger collects it, and FixedUpdate then
 * eases it to a bobbing spot beside the player, or back to its start position when it is not
 * collected. Pressing X toggles aiming, which records an aim point and facing, and aimFraction
 * blends the weapon toward that point. On each BeatListener beat after half a second of aiming, it
 * sphere-casts along its facing, stretches the laser to the hit returned by
 * MathUtil.GetClosestHit<BossCube>, and calls every IWeaponLaserReceiver on the hit object. A
 * player respawn returns a collected weapon to its start.
 */
using UnityEngine;

public class WeaponLaserInteractive : Weapon 
{
    public GameObject idleTarget;

    public GameObject gfxNode;
    public GameObject gfxLaser;
    public GameObject pickUpSoundPrefab;
    public GameObject collectedLoopSound;
    public AudioSource chargeSound;
    public AudioSource shootSound;
    
    private bool weaponCollected = false;
    private bool aimActive = false;
    private float aimFraction = 0f;


    private Vector3 startPos;
    private Vector3 target;
    private Vector3 shootPos;
    private float startRotation;
    private bool useCounterStarted = false;
    private int useAnimationBeatCounter = 2;
    private AudioSource pickUpSound = null;
    private AudioSource collectedSoundLoop = null;
    private Color startColor;
    private Color startLaserColor;
    private float weaponCollectedTime = 0.0f;

    private bool playPickUpSound = false;

    public Vector2 floatOffset = new Vector2(1,1);

    public float afterUseMaxDistanceScale = 0.5f;

    private bool weaponFinished = false;
    /// <summary>
    /// Set to 1 on a hit and lowered by one per second in Update. It serves as the laser alpha, and
    /// while it is at least 0.5, about half a second, FixedUpdate pulls the weapon toward shootPos
    /// instead.
    /// </summary>
    private float laserFraction = 0.0f;

	private Vector3 aimPos;
    private float aimTimer = 0.0f;
    /// <summary>
    /// Sign of the shot direction and of the weapon's z rotation: +1 right, -1 left.
    /// </summary>
    private float currentTargetFacing = 1.0f;
    private float aimFacing = 1.0f;
    /// <summary>
    /// Eases between -1 and 1 after the player's facing, sliding the float offset to the side the
    /// player faces.
    /// </summary>
    private float facingFraction = 0.0f;
    /// <summary>
    /// Ramps from 0 to 1 over one second of fixed steps after pickup, so the weapon starts
    /// following slowly.
    /// </summary>
    private float followStartUp = 0;
    private bool skipNextShoot = false;

    // Use this for initialization
    void Start () 
    {
	    MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
	    // A player respawn runs Killed.
	    player.Respawned += new MyCharacterController.PlayerKilledHandler(Killed);
		startPos = transform.position;

		Globals.beatMaster.onBeat += new GlobalBeatMaster.OnBeat(OnBeat);
        GetComponent<BeatListener>().onBeat += new BeatListener.OnBeat(OnBeatListener);

        // With no idle target set, the weapon itself is used.
        if (idleTarget == null)
        {
            idleTarget = gameObject;
        }

        if (pickUpSoundPrefab)
        {
            GameObject soundGo = Instantiate(pickUpSoundPrefab) as GameObject;
            soundGo.transform.parent = transform;
            soundGo.transform.position = transform.position;
            pickUpSound = soundGo.audio;
        }

        startColor = gfxNode.renderer.material.color;
        startLaserColor = gfxLaser.renderer.material.color;

		startPos = transform.position;

        if (collectedLoopSound)
        {
            collectedSoundLoop = collectedLoopSound.audio;
        }
	}

    /// <summary>
    /// Sounds are dropped when the main camera is 30 units or more away.
    /// </summary>
    void PlaySound(AudioSource source)
    {
        float d = (Camera.mainCamera.transform.position - transform.position).magnitude;
        if(d < 30.0f)
            source.Play();
    }

    public void WeaponFinished()
    {
        weaponFinished = true;
        gfxNode.renderer.enabled = false;
    }

    void OnBeatListener()
    {
        // aimTimer only grows while aiming and is reset to 0 when aiming starts, so a shot needs
        // at least 0.5 s of aim.
        if (weaponFinished || aimTimer < 0.5f)
        {
            return;
        }
        if (weaponCollected)
        {
            if (aimActive)
            {
                // A requested skip uses up exactly one beat that would have fired.
                if (skipNextShoot)
                {
                    skipNextShoot = false;
                    return;
                }
				shootSound.Play();
                chargeSound.Stop();
                
                // The shot sound plays even when the player is dead; only the cast is skipped.
                if(!Globals.player.GetComponent<MyCharacterController>().IsDead())
                    Shoot();
            }
        }
    }

    void Shoot()
    {
		Ray ray = new Ray(transform.position, Vector3.right * currentTargetFacing);
	    int playercullLayerIndex = LayerMask.NameToLayer("Player");
        // Example: if the Player layer is 8, the mask is 256, and its complement lets the cast hit
        // every layer but that one. The sphere radius is the laser's x scale, and the cast reaches
        // 200 units.
        int playercullLayerMask = 1 << playercullLayerIndex;
		RaycastHit[] hits = Physics.SphereCastAll(ray, gfxLaser.transform.localScale.x, 200f, ~playercullLayerMask);
        
		RaycastHit ownHit = MathUtil.GetClosestHit<BossCube>(hits);

        shootPos = transform.position;

		if (ownHit.collider != null)
        {
            Vector3 localScale = gfxLaser.transform.localScale;
			// Example: a hit 10 units away makes the laser 10.5 long and centers it 5.25 units
			// out, since Update keeps currentTargetFacing equal to aimFacing while aiming.
			localScale.y = ownHit.distance + 0.5f;

	        gfxLaser.transform.localScale = localScale;

            Vector3 p = transform.position + Vector3.right * aimFacing * ownHit.distance * 0.5f;
            p.x += currentTargetFacing* 0.25f;
            p.z = gfxLaser.transform.position.z;
            gfxLaser.transform.position = p;

            laserFraction = 1f;

			// Each component on the hit object or its children that implements
			// IWeaponLaserReceiver is told of the hit.
			foreach (var c in ownHit.collider.gameObject.GetComponentsInChildren<Component>())
			{
				IWeaponLaserReceiver r = c as IWeaponLaserReceiver;
				if(r != null)
				{
					r.LaserHit(this);
				}
			}
        }
    }

    void OnBeat(int index)
    {
        if (playPickUpSound && pickUpSound)
        {
            PlaySound(pickUpSound);
            playPickUpSound = false;
        }

        if (useCounterStarted && useAnimationBeatCounter > 0)
        {
            useAnimationBeatCounter--;
        }
    }


    /// <summary>
    /// Nothing is reset unless the weapon was collected, so an uncollected weapon keeps its place.
    /// </summary>
    private void Killed()
    {
		if(weaponCollected)
		{
			transform.position = startPos;
            weaponCollected = false;
            laserFraction = 0;
            facingFraction= 0;
            followStartUp = 0;
            aimActive = false;
            aimFraction = 0f;
            weaponCollectedTime = 0;
		}
    }

    private void UpdateInput()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
            if (!aimActive)
            {
                aimActive = true;
                aimTimer = 0f;
                chargeSound.Play();
                MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
                // The aim point is one unit above the player and GetFacing() units along x.
                aimPos = Globals.player.transform.position + Vector3.up + Vector3.right * player.GetFacing();
                aimFacing = player.GetFacing();
            }
            else if (aimActive)
            {
                aimActive = false;
            }   
        }
    }

    // Update is called once per frame
    void Update () 
    {
        UpdateInput();

        gfxNode.renderer.material.color = Color.Lerp(startColor, Color.white, aimFraction);

		laserFraction -= Time.deltaTime;

        Color color = startLaserColor;
        // laserFraction keeps falling below zero, so the alpha is clamped at 0.
        color.a = Mathf.Max(0.0f, laserFraction);
		gfxLaser.renderer.material.color = color;

        float stick = PlayerInput.GetHorizontalStick();
        if (!aimActive)
        {
            // A dead zone of ±0.33 keeps the last facing for small stick input.
            if (stick > 0.33f)
            {
                currentTargetFacing = 1.0f;
            }
            else if (stick < -0.33f)
            {
                currentTargetFacing = -1.0f;
            }
        }
        else
        {
			currentTargetFacing = aimFacing;
        }
    }

	public void SkipNextShoot()
	{
        skipNextShoot = true;
	}

    /// <summary>
    /// An AudioSync on the loop is muted; otherwise the AudioSource is stopped.
    /// </summary>
    public void StopLoopSound()
    {
        if (collectedSoundLoop.GetComponent<AudioSync>() != null)
        {
            collectedSoundLoop.GetComponent<AudioSync>().Mute();
        }
        else
        {
            collectedSoundLoop.Stop();
        }
    }

    void FixedUpdate()
    {
        if (aimActive)
        {
            aimTimer += Time.deltaTime;
        }

        weaponCollectedTime += Time.deltaTime;
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        // The facing step scales with this gap, so it eases in: with facing 1 and facingFraction
        // -1 the gap is 2 and the first step is 4 × fixedDeltaTime (0.08 at 0.02 s), shrinking as
        // the gap closes.
        float playerFacingAbs = Mathf.Abs(player.GetFacing() - facingFraction);

        if (weaponCollected)
        {
            followStartUp = Mathf.Min(1f, followStartUp + Time.fixedDeltaTime);
        }

        Vector3 target;

        if (weaponCollected)
        {
            // Float spot: facingFraction times floatOffset.x to the side and floatOffset.y up,
            // bobbing 0.2 units at 5 radians per second, on z = 0.
            target = new Vector3(player.transform.position.x + facingFraction * floatOffset.x, player.transform.position.y + floatOffset.y + Mathf.Sin(Time.time * 5.0f) * 0.2f, 0.0f);
            if (player.GetFacing() > 0.0f)
            {
                facingFraction = Mathf.Min(1f, facingFraction + Time.fixedDeltaTime * 2f * playerFacingAbs);
            }
            else
            {
                facingFraction = Mathf.Max(-1f, facingFraction - Time.fixedDeltaTime * 2f * playerFacingAbs);
            }
        }
        else
        {
            target = startPos;
        }

        if (aimActive)
        {
            // The aim blend reaches 1 in 0.2 s and falls back to 0 in 0.5 s.
            aimFraction = Mathf.Min(1f, aimFraction + 5.0f * Time.deltaTime);
        }
        else
        {
            aimFraction = Mathf.Max(0f, aimFraction - 2.0f * Time.deltaTime);
        }

        Vector3 curPos = transform.position;
        
        Vector3 aimTarget = aimPos;

        target = Vector3.Lerp(target, aimTarget, aimFraction);

        if (laserFraction < 0.5f)
        {
            if (weaponCollected)
	            curPos = Vector3.Lerp(curPos, target, Time.fixedDeltaTime * 7.5f * followStartUp * Mathf.Lerp(1f, 6f, aimFraction));
			else
            	curPos = Vector3.Lerp(curPos, target, Time.fixedDeltaTime * 7.5f);
        }
        else
        {
            // Right after a shot, the weapon is drawn toward the spot it fired from.
            curPos = Vector3.Lerp(curPos, shootPos, Time.fixedDeltaTime * 10.5f);
        }
        transform.position = curPos;

        if (weaponCollected)
        {
            // Facing 1 gives -90 degrees about z, and facing -1 gives +90.
            transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -currentTargetFacing * 90.0f));
        }
    }
    
    void Collect()
	{
		// Touching the weapon again while it is held does nothing, so the pickup sound and FSM
		// event happen once per pickup.
		if(!weaponCollected)
		{
            weaponCollected = true;
            playPickUpSound = true;
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_WeaponCollected");
            }
		}
	}

	void OnTriggerEnter(Collider coll)
	{
        
        // Only a living player's rigidbody collects.
        if (coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() && !coll.attachedRigidbody.GetComponent<MyCharacterController>().IsDead())
            Collect();
	}

}
