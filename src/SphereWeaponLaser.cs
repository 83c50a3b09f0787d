/*
 * A collectible laser weapon that drifts into view, is picked up when the living player touches
 * it, then hovers beside the player and fires on a beat. Update runs one of two movement states,
 * chosen by weaponCollected: an approach toward enterSceneTarget, or following the player. The
 * slow BeatListener alternates two phases: one charges (aimActive, charge sound, preShotEvent) and
 * the next calls Shoot. Shoot sphere-casts along the weapon's up axis, sizes and places gfxLaser,
 * raises hitEvent or missEvent, and calls LaserHit on receivers it struck. laserFraction, set to 1
 * by Shoot and decayed in Update, fades the beam and briefly holds the weapon at the firing spot.
 */
using UnityEngine;

public class SphereWeaponLaser : Weapon
{
    public GameObject idleTarget;

    public BeatListener shootBeatSlow;
    public Animation animationNode;
    public GameObject gfxLaser;
    public AnimationCurve laserWidthAnimation;
    public GameObject pickUpSoundPrefab;
    public GameObject collectedLoopSound;
    public AudioSource chargeSound;

    public AudioSyncLayer shootSoundLayer;
    public AudioSource shootAudioToPitch;
    public Vector2 floatOffset = new Vector2(1.0f, 1.0f);

    public Transform enterSceneTarget;
    public AnimationCurve enterSceneSpeedCurve;

    public Transform arenaEnterPos;

    public float afterUseMaxDistanceScale = 0.5f;
    
    /// <summary>
    /// Set only by Collect in this class; selects the follow state over the enter-scene state in
    /// UpdateFixedUpdate.
    /// </summary>
    bool weaponCollected;
    bool aimActive;
    /// <summary>
    /// Ramps between 0 and 1 at 2 per second, following aimActive; it pulls the hover point toward
    /// the player and brightens the weapon's renderers.
    /// </summary>
    float aimFraction;

    Vector3 startPos;
    Vector3 target;
    Vector3 shootPos;

    float startRotation;
    bool useCounterStarted;
    int useAnimationBeatCounter = 2;
    AudioSource pickUpSound;
    AudioSource collectedSoundLoop;
    Color startLaserColor;
    /// <summary>
    /// Seconds since collection, accumulated in UpdateFollowState; charging needs more than 1
    /// second.
    /// </summary>
    float weaponCollectedTime = 0.0f;

    /// <summary>
    /// The beam's authored x scale, read in Start; it is also the sphere-cast radius and the base
    /// the width curve scales.
    /// </summary>
    float laserBeamStartWidth = 0.0f;
    /// <summary>
    /// Counts down from 1 after pickup; while above zero the renderers fade from white to black and
    /// the beam fade is paused.
    /// </summary>
    float collectBlink = 0.0f;

    bool playPickUpSound = false;

    /// <summary>
    /// Flips on every slow beat, so charge beats and fire beats alternate.
    /// </summary>
    bool aimBeatOn = false;
    bool weaponFinished = false;
    /// <summary>
    /// 1 right after a shot, then reduced by Time.deltaTime each frame; it can go below zero, and
    /// the alpha is clamped.
    /// </summary>
    float laserFraction = 0.0f;
    float facingFraction = 0.0f;
    /// <summary>
    /// Ramps from 0 to 1 over one second after collection or respawn, so the follow speed starts at
    /// zero and eases in.
    /// </summary>
    float followStartUp = 0.0f;

    bool skipNextShoot = false;

    bool enterScene = false;
    float enterTimer = 0.0f;

    void Start()
    {
        MyCharacterController playerController = Globals.player.GetComponent<MyCharacterController>();
        // A player respawn calls Killed, which pulls a collected weapon back to the player.
        playerController.Respawned += Killed; 

        startPos = transform.position;

        // Every master beat goes to OnBeat, which plays the deferred pickup sound and steps the
        // use counter.
        Globals.beatMaster.onBeatPriority += OnBeat;

        shootBeatSlow.onBeat += OnSlowShootBeat;

        if (idleTarget == null)
            idleTarget = this.gameObject;

        if (pickUpSoundPrefab)
        {
            var newObj = Instantiate(pickUpSoundPrefab) as GameObject;
            // Parenting the pickup sound object makes the sound travel with the weapon.
            newObj.transform.parent = transform;
            newObj.transform.position = transform.position;
            pickUpSound = newObj.audio;
        }

        animationNode[animationNode.clip.name].speed = 2;
        startLaserColor = gfxLaser.renderer.material.color;
        startPos = transform.position;
        // Captured before any shot changes the scale, so later width animation always scales the
        // authored width.
        laserBeamStartWidth = gfxLaser.transform.localScale.x;

        if (collectedLoopSound)
            collectedSoundLoop = collectedLoopSound.audio;
    }

    void PlaySound(AudioSource source)
    {
        // The sound plays only when the player is strictly closer than 30 units; otherwise the
        // call does nothing.
        var d = (Globals.player.transform.position - transform.position).magnitude;
        if (d < 30.0f)
        {
            source.Play();
        }
    }

    public void WeaponFinished()
    {
        // After this, OnSlowShootBeat ignores all beats, and every renderer under animationNode is
        // hidden.
        weaponFinished = true;
        foreach (var renderer in animationNode.GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = false;
        }
    }

    
    
    void OnSlowShootBeat()
    {
        if (weaponFinished)
            return;

        if (!aimBeatOn)
        {
            aimBeatOn = true;
            // A skip uses up only the charge beat. aimBeatOn is already true, so the next beat
            // takes the fire branch, finds aimActive false and does not shoot.
            if (skipNextShoot)
            {
                skipNextShoot = false;
                return;
            }            
            // Charging needs the weapon collected for more than 1 second and placed right of
            // arenaEnterPos in x; a collected weapon that fails either test raises
            // preShotEvent(false).
            if(weaponCollected && weaponCollectedTime > 1.0f &&
               transform.position.x > arenaEnterPos.position.x)
            {
                aimActive = true;
                animationNode.Play();
                chargeSound.Play();
                if (preShotEvent != null)
                {
                    preShotEvent(true);
                }
            }
            else if(weaponCollected && preShotEvent != null)
            {
                preShotEvent(false);
            }
        }
        else
        {
            aimBeatOn = false;

            // Fires only if the previous beat started a charge.
            if (weaponCollected && aimActive)
            {                
                aimActive = false;

                // Pitch is reset here because Shoot lowers it to 0.89 on a hit against a
                // DirectionCubeInitial.
                shootAudioToPitch.pitch = 1.0f;
                shootSoundLayer.Stop();
                shootSoundLayer.Play();
                chargeSound.Stop();

                // If the player is dead, the charge is still cleared and the shoot sound still
                // plays, but no cast is made.
                if(!Globals.player.GetComponent<MyCharacterController>().IsDead())
                    Shoot();
            }
        }
    }

    void Shoot()
    {
        int LayerPlayer = LayerMask.NameToLayer("Player");
        // Inverting this single-bit mask makes the cast hit every layer except Player.
        int LayerIgnorePlayer = 1 << LayerPlayer;
        
        // Casts along the weapon's own up axis, up to 20 units, with the beam's width as radius;
        // GetClosestHit picks the nearest result.
        var hits = Physics.SphereCastAll(transform.position, laserBeamStartWidth, transform.up, 20.0f, ~LayerIgnorePlayer);
        
        var hit = MathUtil.GetClosestHit(hits);
        shootPos = transform.position;

        // With no hit, the beam is drawn 25 units long, longer than the cast reach.
        if (hit.collider == null)
            hit.distance = 25.0f;

        Vector3 laserScale = gfxLaser.transform.localScale;
        // Length covers the distance plus the width, minus 0.2; e.g. distance 5 and width 0.5 give
        // a y scale of 5.3.
        laserScale.y = hit.distance - 0.2f + laserBeamStartWidth;
        gfxLaser.transform.localScale = laserScale;

        // The graphic is centred half the distance along up, plus a small offset; e.g. distance 5
        // and width 0.5 place it 2.5 + 0.275 = 2.775 units out.
        Vector3 pos = transform.position + transform.up * hit.distance * 0.5f + transform.up * (0.025f + laserBeamStartWidth*0.5f);
        // Keeps the graphic's own depth, so only x and y follow the weapon.
        pos.z = gfxLaser.transform.position.z;
        gfxLaser.transform.position = pos;
        gfxLaser.transform.rotation = transform.rotation;
        // Starts the beam fade, and for about half a second makes UpdateFollowState hold the
        // weapon near shootPos.
        laserFraction = 1.0f;

        // Only a DirectionCubeInitial on the hit collider counts as a hit; any other collider or
        // no collider raises missEvent.
        if (hit.collider != null && hit.collider.GetComponent<DirectionCubeInitial>() != null)
        {
            shootAudioToPitch.pitch = 0.89f;
            if (hitEvent != null)
                hitEvent();
        }
        else
        {
            if (missEvent != null)
                missEvent();
        }

        if (hit.collider != null)
        {
            // Each component on the struck object or its children that implements
            // IWeaponLaserReceiver receives LaserHit, whether or not the shot counted as a hit.
            var components = hit.collider.gameObject.GetComponentsInChildren<Component>();
            foreach (var com in components)
            {
                var weaponLaserReceiver = com as IWeaponLaserReceiver;
                if (weaponLaserReceiver != null)
                {
                    weaponLaserReceiver.LaserHit(this);
                }
            }
        }
    }

    void OnBeat(int index)
    {
        // The pickup sound set up by Collect waits for the next master beat; the flag is cleared
        // even when PlaySound skips because the player is too far away.
        if (playPickUpSound)
        {
            if (pickUpSound)
            {
                PlaySound(pickUpSound);
                playPickUpSound = false;
            }
        }
        if (useCounterStarted)
        {
            // Counts down to zero and stops there.
            if (useAnimationBeatCounter > 0)
                useAnimationBeatCounter--;
        }
    }

    void Killed()
    {
        // Only a collected weapon is reset: it appears 1 unit above the respawned player, any held
        // shot and aim are cancelled, and the follow speed eases in again from zero.
        if (weaponCollected)
        {
            transform.position = Globals.player.transform.position + Vector3.up * 1.0f;
            laserFraction = 0.0f;
            facingFraction = 0.0f;
            followStartUp = 0.0f;
            aimActive = false;
            aimFraction = 0.0f;
        }
    }

    void Update()
    {
        // Movement runs first, so the colours and beam below use this frame's aimFraction.
        UpdateFixedUpdate();

        if (collectBlink > 0)
        {
            // During the blink, laserFraction is not decremented, so the beam fade resumes after
            // the blink ends.
            collectBlink = Mathf.Max(0, collectBlink - Time.deltaTime);
            foreach (var renderer in animationNode.GetComponentsInChildren<Renderer>())
            {
                renderer.material.color = Color.Lerp(Color.black, Color.white, collectBlink);
            }
        }
        else
        {
            foreach (var renderer in animationNode.GetComponentsInChildren<Renderer>())
            {
                renderer.material.color = Color.Lerp(Color.black, Color.white, aimFraction);
            }
            laserFraction -= Time.deltaTime;
            var laserColor = startLaserColor;
            laserColor.a = Mathf.Max(0.0f, laserFraction);
            gfxLaser.renderer.material.color = laserColor;

            var laserScale = gfxLaser.transform.localScale;
            // The curve is read at 1 - laserFraction: 0 when fired, 0.5 half a second later, and
            // past 1 after a second.
            laserScale.x = laserBeamStartWidth * laserWidthAnimation.Evaluate(1.0f - laserFraction);
            gfxLaser.transform.localScale = laserScale;
        }
    }

    public void SkipNextShoot()
    {
        // Consumed by the next charge beat in OnSlowShootBeat.
        skipNextShoot = true;
    }

    public void StopLoopSound()
    {
        // Does nothing when no collected loop sound is set; a loop with an AudioSync is muted
        // through it, otherwise it is stopped.
        if (!collectedSoundLoop)
            return;
        if (collectedSoundLoop.GetComponent<AudioSync>() != null)
        {
            collectedSoundLoop.GetComponent<AudioSync>().Mute();
        }
        else
        {
            collectedSoundLoop.Stop();
        }
    }

    void UpdateFollowState()
    {
        weaponCollectedTime += Time.deltaTime;

        var player = Globals.player.GetComponent<MyCharacterController>();

        // Distance from the player's facing value to the current blend. It makes the swing fast at
        // first and slow near the end.
        var facingDiff = Mathf.Abs(player.GetFacing() - facingFraction);

        if (weaponCollected)
        {
            followStartUp = Mathf.Min(1.0f, followStartUp + Time.deltaTime);
        }

        Vector3 idlePos;
        if (weaponCollected)
        {
            // Hover point offset sideways by facingFraction * floatOffset.x and up by
            // floatOffset.y, bobbing ±0.2 at 5 radians per second, with z forced to 0.
            idlePos = new Vector3(player.transform.position.x + facingFraction * floatOffset.x, 
                                  player.transform.position.y + floatOffset.y + Mathf.Sin(Time.time*5.0f)*0.2f, 0.0f);
            
            // facingFraction moves toward +1 when GetFacing is positive and toward -1 otherwise,
            // at 2 * facingDiff per second, clamped to [-1, 1].
            if (player.GetFacing() > 0)
            {
                facingFraction = Mathf.Min(1.0f, facingFraction + Time.deltaTime * 2.0f * facingDiff);
            }
            else
            {
                facingFraction = Mathf.Max(-1.0f, facingFraction - Time.deltaTime * 2.0f * facingDiff);
            }
        }
        else
        {
            idlePos = startPos;
        }

        if (aimActive)
        {
            aimFraction = Mathf.Min(1.0f, aimFraction + 2.0f * Time.deltaTime);
        }
        else
        {
            aimFraction = Mathf.Max(0.0f, aimFraction - 2.0f * Time.deltaTime);
        }

        var currentPos = transform.position;
        var aimPos = Globals.player.transform.position + Vector3.up * 1.33f;

        // At full aim the target becomes a point 1.33 units above the player.
        idlePos = Vector3.Lerp(idlePos, aimPos, aimFraction);

        // While laserFraction is at least 0.5, the weapon eases back toward where it fired instead
        // of following.
        if (laserFraction < 0.5f)
        {
            if (weaponCollected)
                currentPos = Vector3.Lerp(currentPos, idlePos, Time.deltaTime * 7.5f * followStartUp * Mathf.Lerp(1.0f, 6.0f, aimFraction));
            else
                currentPos = Vector3.Lerp(currentPos, idlePos, Time.deltaTime * 7.5f);
        }
        else
        {
            currentPos = Vector3.Lerp(currentPos, shootPos, Time.deltaTime * 10.5f);
        }
        transform.position = currentPos;
    }
    void UpdateEnterSceneState()
    {
        if (!enterScene)
        {
            // The approach starts once the player is within 12 units in x, and it never turns off
            // again.
            var xDistance = Mathf.Abs(Globals.player.transform.position.x - transform.position.x);
            if (xDistance < 12.0f)
            {
                enterScene = true;
            }
        }
        else
        {
            // InverseLerp clamps progress to 0..1 from startPos.y to the target's y; e.g. progress
            // 0.5 with a curve value of 0.5 gives 9 units per second.
            var f = Mathf.InverseLerp(startPos.y, enterSceneTarget.position.y, transform.position.y);
            var speed = enterSceneSpeedCurve.Evaluate(f) * 18.0f;
            transform.position = Vector3.MoveTowards(transform.position, enterSceneTarget.position, speed * Time.deltaTime);
        }
    }

    void UpdateFixedUpdate()
    {
        // Called from Update each frame; the branch depends only on weaponCollected.
        if (!weaponCollected)
        {
            UpdateEnterSceneState();
        }
        else
        {
            UpdateFollowState();
        }
    }

    void Collect()
    {
        // Repeated triggers are ignored once collected. Each PlayMakerFSM on this object receives
        // the event, and the pickup sound is deferred to OnBeat.
        if (!weaponCollected)
        {
            weaponCollected = true;
            playPickUpSound = true;

            var all_our_fsms = GetComponents<PlayMakerFSM>();
            foreach (var fsm in all_our_fsms)
                fsm.Fsm.Event("_WeaponCollected");

            collectBlink = 1.0f;
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        // Only a collider whose rigidbody carries a MyCharacterController that is not dead
        // collects the weapon.
        if (coll.attachedRigidbody != null)
        {
            if (coll.attachedRigidbody.GetComponent<MyCharacterController>())
            {
                if (!coll.attachedRigidbody.GetComponent<MyCharacterController>().IsDead())
                    Collect();
            }
        }
    }

    public delegate void WeaponEvent();
    /// <summary>
    /// Raised by Shoot on a DirectionCubeInitial hit; missEvent covers every other shot.
    /// </summary>
    public event WeaponEvent hitEvent;
    public event WeaponEvent missEvent;
    public delegate void WeaponEventBool(bool b);
    /// <summary>
    /// true when a charge starts; false on a charge beat where a collected weapon may not fire yet.
    /// </summary>
    public event WeaponEventBool preShotEvent;

}
