/*
 * Runs a collectible key. While free it follows an idle target; once collected it trails the
 * player in a stacked offset. After use it waits two beats and then flies to the keyhole. The
 * player's kill and respawn events save and restore its depth, and a carried key goes home or to
 * the player depending on whether a savepoint was reached. Global beats time the pickup sound, the
 * loop-sound restart and the use countdown. Other scripts steer it through idleTarget, floatOffset
 * and the overridden speeds.
 */
using UnityEngine;


public class Key : MonoBehaviour
{
  public GameObject idleTarget;
  bool keyCollected;
  bool keyInUse;
  float useFraction;
  Vector3 startPos;
  Vector3 startUsePos;
  GameObject target;
  float startRotation;
  bool useCounterStarted;
  float useFadeIn;
  float facingFraction;
	float followStartUp;
	int useAnimationBeatCounter = 2;

  public GameObject gfxNode;
  public GameObject gfxColorNode;
  public GameObject gfxRotationNode;
  public GameObject saveRotationNode;

  public AnimationCurve saveRotationCurve;
  public GameObject gfxAuraNode;

  public AudioSource pickUpSound;
  public AudioSource pickUpSoundMirror;

  public GameObject collectedLoopSound;
  bool rotationActive = true;

  /// <summary>
  /// When carried, x is scaled by the facing fraction (-1..1) and y is added to the player's
  /// height.
  /// </summary>
  public Vector2 floatOffset = new Vector2(1, 1);
  /// <summary>
  /// Zero or below means the default speed of 4 in the movement step.
  /// </summary>
  public float overridedMoveSpeed;
  public float overridedMinimumIdleSpeed;

  public bool disableIdleMove;
  public float afterUseMaxDistanceScale = 0.5f;
  AudioSource collectedSoundLoop;
  float collectSoundLoopStartVolume;
  float returnedThresholdTimer;
  bool playPickUpSound;
  bool loopSoundInitialized;
	bool killedAndYetNotRespawned;
	Savepoint latestSavepointActivated;

  public bool muteLoopAfterPickup;

	public bool dontDelayPickupSound;

	public delegate void KeyEvent();
	public event KeyEvent keyCollectedEvent;
	public event KeyEvent keyUsedEvent;

	bool keyRespawnPositioningDisabled;

	float zBeforeKill;

  Vector3 keyHolePos;

  void Start()
  {
    MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();
    mcc.Respawned += Respawned;
		mcc.Killed += Killed;

    startPos = transform.position;

    Globals.beatMaster.onBeat += OnBeat;

    // Without an idle target the key aims at its own position, so it only bobs in place.
    if (idleTarget == null)
    {
      idleTarget = gameObject;
    }

    collectedSoundLoop = collectedLoopSound.audio;
    collectSoundLoopStartVolume = collectedSoundLoop.volume;

		// Set at start, so Collect always takes the immediate pickup-sound branch.
		dontDelayPickupSound = true;
  }

  public bool IsKeyCollected()
  {
    return keyCollected;
  }

  public bool IsKeyInUse()
  {
    return keyInUse;
  }

  void PlaySound(AudioSource source)
  {
    float sqrDist = (Globals.player.transform.position - transform.position).sqrMagnitude;
    // The sound plays only within 30 units of the player, compared as squared distances.
    if (sqrDist < 30 * 30)
    {
      source.Play();
    }
  }

  void OnBeat(int index)
  {

    if (playLoopNextBeat)
    {
    
      // The loop restart waits for beat index 0. Each time it runs, it scales both max distance
      // and volume by afterUseMaxDistanceScale, so 0.5 halves them.
      if (index == 0)
      {
				collectedSoundLoop.maxDistance = (collectedSoundLoop.maxDistance * afterUseMaxDistanceScale);
				collectedSoundLoop.volume = (collectedSoundLoop.volume * afterUseMaxDistanceScale);
 
        if (collectedSoundLoop.GetComponent<AudioSync>() != null)
        {
            collectedSoundLoop.mute = false;
          collectedSoundLoop.GetComponent<AudioSync>().Stop();
          collectedSoundLoop.GetComponent<AudioSync>().Play();
        }
        else
        {
          collectedSoundLoop.Play();
        }

        playLoopNextBeat = false;
      }
    }

    if (playPickUpSound)
    {
      if (pickUpSound)
      {
        DoPlayPickupSound();
        
				playPickUpSound = false;
      }
      
    }

    if (useCounterStarted )
    {
      // The counter stops at zero instead of going negative.
      if (useAnimationBeatCounter > 0)
      {
        useAnimationBeatCounter--;
      }
     
    }
  }

  void DoPlayPickupSound()
  {
    if (!MirrorModeManager.mirrorModeActive)
    {
      PlaySound(pickUpSound);
    }
    else
    {
      PlaySound(pickUpSoundMirror);
    }
	                          
    if (muteLoopAfterPickup)
    {
			collectedLoopSound.audio.mute = true;
    }
  }

  public void SavePointActivated(Savepoint savepoint)
  {
	
		latestSavepointActivated = savepoint;
    ActivateSaveRotation();
  }

	public Savepoint GetLatestSavepointActivated()
	{
		return latestSavepointActivated;
	}
	

	public void ReturnKey()
	{

		keyCollected = false;
	
		// For half a second the trigger ignores the player, so the key is not picked up again at
		// once.
		returnedThresholdTimer = 0.5f;
	}

	public void DisableRespawnPositioning()
	{

		keyRespawnPositioningDisabled = true;
	}
  void Respawned()
  {
		Vector3 v = transform.position;
		// Depth returns to the value saved in Killed unless respawn positioning is disabled.
		v.z = zBeforeKill;

		if(!keyRespawnPositioningDisabled)
		{
			transform.position = v;
		}

    gfxRotationNode.transform.localRotation = Quaternion.identity;

    killedAndYetNotRespawned = false;

    if (keyCollected)
    {
      if (!keyInUse)
      {
				// A carried, unused key with no savepoint goes back to its start and leaves the
				// player's key list. With a savepoint it stays collected, one unit above the
				// player.
				if (latestSavepointActivated == null )
				{
					if(!keyRespawnPositioningDisabled)
					{
						transform.position = startPos;
					}
					
          keyCollected = false;
          Globals.player.GetComponent<MyCharacterController>().GetCurrentKeys().Remove(this);

          if (muteLoopAfterPickup)
          {
            collectedLoopSound.audio.mute = false;
          }
				}
				else
				{
					if(!keyRespawnPositioningDisabled)
					{
						transform.position = (Globals.player.transform.position + Vector3.up * 1);
					}
				}
      }
    }

  }

  void Killed()
  {

		zBeforeKill = transform.position.z;
	
    killedAndYetNotRespawned = true;
  }

  void ActivateSaveRotation()
  {

    // Activating again mid-spin subtracts one from the progress. For example, 0.4 becomes -0.6 and
    // needs about 1.8 s more to finish; otherwise the spin restarts from zero.
    if (saveRotationActive)
    {
      saveRotation -=1 ;
    }
    else
    {
      saveRotation = 0;
    }

    saveRotationActive = true;
    
  }
  float saveRotation;
  bool saveRotationActive ;

	bool colorSphereHasBeenOpened;
  void UpdateSaveRotation()
  {

    if (saveRotationActive)
    {
      // Progress moves 0.9 per second toward 1, so a fresh spin lasts about 1.1 s. The curve turns
      // it into a fraction of a full turn about x.
      saveRotation = Mathf.MoveTowards(saveRotation, 1, Time.deltaTime * 0.9f);

      float time = saveRotationCurve.Evaluate(saveRotation);
      Vector3 euler = Vector3.zero;

    
      euler.x = time * 360;

      saveRotationNode.transform.localRotation = Quaternion.Euler(euler);

      if (saveRotation >= 1)
      {
        saveRotationActive = false;
      }
    }
  }
  public float zCoordAfterUse = -65;

  void Update()
  {
    MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();

    UpdateSaveRotation();

    UpdateFixedUpdate();
  }

  public void UseKey(GameObject target)
  {
    useCounterStarted = true;
    this.target = target;

    keyHolePos = target.transform.position;

		if(keyUsedEvent != null)
		{
			keyUsedEvent();
		}

		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event("_KeyUsed");
		}
  }

  void StartMoveToKeyhole()
  {
    startUsePos = transform.position;
    startRotation = transform.localRotation.eulerAngles.z;

    // Angles below 180 shift by a full turn in their sign's direction, so 90 becomes -270.
    if (Mathf.Abs(startRotation) < 180)
    {
      startRotation = startRotation - Mathf.Sign(startRotation) * 360;
    }

    keyInUse = true;
  }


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

  bool playLoopNextBeat;

  public void PlayNextBeat0()
  {
    playLoopNextBeat = true;
  }

  public void ColorSphereOpened()
  {
    foreach (Renderer renderer in gfxColorNode.GetComponentsInChildren<Renderer>())
    {
      renderer.material.color = gfxAuraNode.renderer.material.color;
    }

    gfxAuraNode.transform.localScale = gfxAuraNode.transform.localScale * 0.9f;

    colorSphereHasBeenOpened = true;

    Vector3 v = keyHolePos;
    v.z = zCoordAfterUse;

    // After the sphere opens, the key is pinned at the keyhole's x and y at depth zCoordAfterUse,
    // and each movement step reasserts it.
    transform.position = v;
  }

  public void SetRotationActive(bool b)
  {
    rotationActive = b;
  }

  void UpdateMove(Vector3 target, float speed)
  {
    
    Vector3 delta = target - transform.position;

    float distance = delta.magnitude;

    delta.Normalize();

    float min = 0.05f;
    if (overridedMinimumIdleSpeed > 0)
    {
      min = overridedMinimumIdleSpeed;
    }

    // Speed grows with distance. With speed 4 and minimum 0.05 it is 0.2 per second at the target,
    // 16.1 at 4 units and 32 at 8 or more.
    float moveAmount = Mathf.Lerp(min * speed, speed * 8, Mathf.InverseLerp(0, 8, distance)) * Time.deltaTime;

    // Capping at the remaining distance keeps the key from overshooting.
    if (moveAmount >= distance)
    {
      moveAmount = distance;
    }

    transform.position = transform.position + delta * moveAmount;

    if (gfxRotationNode && rotationActive)
    {
      Vector3 rotate = gfxRotationNode.transform.localRotation.eulerAngles;

      // Angles are wrapped to -180..180 so that the lerp and clamp work around zero tilt.
      if (rotate.z > 180)
      {
        rotate.z -= 360;
      }
      else if (rotate.z < -180)
      {
        rotate.z += 360;
      }

      if (rotate.x > 180)
      {
        rotate.x -= 360;
      }
      else if (rotate.x < -180)
      {
        rotate.x += 360;
      }

      // The tilt follows this frame's step. The step maps from -0.25..0.25 onto -90..90 degrees,
      // eases in 20 % per frame and is clamped to ±30 on x and ±40 on z.
      rotate.x = Mathf.Lerp(rotate.x, (Mathf.InverseLerp(-0.25f, 0.25f, delta.y * moveAmount * 0.85f) - 0.5f) * 180f, 0.2f);
      rotate.z = Mathf.Lerp(rotate.z, (Mathf.InverseLerp(-0.25f, 0.25f, delta.x * moveAmount * 1f) - 0.5f) * 180f, 0.2f);

      rotate.x = Mathf.Clamp(rotate.x, -30, 30);
      rotate.z = Mathf.Clamp(rotate.z, -40, 40);
			if(!killedAndYetNotRespawned)
      gfxRotationNode.transform.localRotation = Quaternion.Euler(rotate);
    }
  }

	
  void UpdateFixedUpdate()
  {
    
    returnedThresholdTimer -= Time.deltaTime;
    if (colorSphereHasBeenOpened)
    {
      keyHolePos.z = zCoordAfterUse;
      transform.position = keyHolePos;

      return;
    }

    if (useCounterStarted)
    {
			if(useAnimationBeatCounter <= 0)
			{
      	StartMoveToKeyhole();
      	useCounterStarted = false;
			}
    }

    if (keyInUse)
    {
      // While in use, the key heads for a point 3 units in front of the keyhole at speed 15.
      UpdateMove(keyHolePos + new Vector3(0, 0, -3), 15);
    }
    else
    {


      if (!keyCollected )
      {
        if (disableIdleMove)
        {
          return;
        }
      }

      if (keyCollected)
      {
				followStartUp = Mathf.Min(1, followStartUp+Time.deltaTime);
      }

      MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();


      // This grows with the gap between the player's facing value and facingFraction, so the swing
      // slows as it closes.
      float targetMult = Mathf.Abs(mcc.GetFacing() -
      facingFraction);

      Vector3 target;

      if (idleTarget != gameObject)
      {
        target = idleTarget.transform.position + new Vector3(Mathf.Sin(4 * Time.fixedTime) * 0.02f, Mathf.Sin(2.3f * Time.fixedTime + 0.11f) * 0.035f, 0);
      }
      else
      {
        target = idleTarget.transform.position + new Vector3(Mathf.Sin(4 * Time.fixedTime) * 0.02f, Mathf.Sin(2.3f * Time.fixedTime + 0.11f) * 0.035f, 0);
      }

      if (keyCollected)
      {
				int myIndex = 0;
	
        System.Collections.Generic.List<Key> keys = mcc.GetCurrentKeys();

        // myIndex is this key's place in the player's list. Each later key sits 0.6 less in x and
        // 0.2 higher, so index 2 is 1.2 less in x and 0.4 higher.
        for (int i = 0; i < keys.Count; i++)
        {
          if (this == keys[i])
          {
            break;
          }
          myIndex++;
        }

        float floatOffsetX = floatOffset.x - (myIndex * 0.6f);
        float floatOffsetY = floatOffset.y + myIndex * 0.2f ;

        target = new Vector3(mcc.transform.position.x + facingFraction * floatOffsetX + Mathf.Sin(Time.time * (3 + myIndex) + myIndex) * 0.1f, mcc.transform.position.y + floatOffsetY + Mathf.Sin(Time.time * 3 + myIndex) * (0.2f + 0.05f * myIndex), 0);


        // facingFraction moves toward +1 or -1 at a rate set by the player's horizontal speed and
        // the remaining gap.
        if (mcc.GetFacing() > 0)
        {
          facingFraction = Mathf.Min(1, facingFraction + Time.deltaTime * 2 * targetMult * Mathf.Abs(mcc.GetVelocity().x) * 0.25f);
        }
        else
        {
          facingFraction = Mathf.Max(-1, facingFraction - Time.deltaTime * 2 * targetMult * Mathf.Abs(mcc.GetVelocity().x) * 0.25f);
        }
      }


      if (overridedMoveSpeed <= 0)
      {

        UpdateMove(target, 4);
      }
      else
      {
        UpdateMove(target, overridedMoveSpeed);
      }
    }
  }

  void Collect()
  {

    MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();

    // A dead player cannot collect the key.
    if (mcc.IsDead())
    {
      return;
    }

    if (!keyCollected)
    {
      keyCollected = true;

			if(dontDelayPickupSound)
			{
				DoPlayPickupSound();

				playPickUpSound = false;
			}
			else
			{
      // This queues the pickup sound for the next global beat.
      playPickUpSound = true;
			}
      mcc.CollectKey(this);
      ActivateSaveRotation();


			if(keyCollectedEvent != null)
			{
				keyCollectedEvent();
			}
    }
  }

  void OnTriggerEnter(Collider coll)
  {
    if (coll.attachedRigidbody != null)
    {
      if (coll.attachedRigidbody.GetComponent<MyCharacterController>())
      {
        // Collection is blocked while the return timer is still positive.
        if (returnedThresholdTimer <= 0)
        {
          Collect();
        }
      }
    }
  }
}
