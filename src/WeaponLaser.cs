/*
 * A collectible laser that drifts into view, is picked up when the living player touches it, then
 * hovers beside the player and fires straight up in world space on a beat. The BeatListener on the
 * same object alternates charge and fire phases; IsWeaponCollected gates both, and
 * trailerWeaponCollected lets a collected weapon fire without the one-second delay. Shoot
 * sphere-casts upward and sizes gfxLaser. It counts BossCube or BossCube4CollisionHelper colliders
 * as hits and calls LaserHit on receivers. Update fades the beam by laserFraction and keeps
 * laserGfxSphere at the beam's far end.
 */
using UnityEngine;

public class WeaponLaser : Weapon
{
    public GameObject idleTarget;

    public Animation animationNode;
    public GameObject gfxLaser;
    public AnimationCurve laserWidthAnimation;
    public AudioSource pickUpSound;
    public GameObject collectedLoopSound;
    public AudioSource chargeSound;

    public AudioSyncLayer shootSoundLayer;
    public AudioSource shootAudioToPitch;
    public Vector2 floatOffset = new Vector2(1.0f, 1.0f);

    public Transform enterSceneTarget;
    public AnimationCurve enterSceneSpeedCurve;

    public Transform arenaEnterPos;

    /// <summary>
    /// When set, the weapon may fire as soon as it is collected, skips beats while its object is
    /// inactive, and shows no pickup blink.
    /// </summary>
    public bool trailerWeaponCollected;
    public AudioSource trailerAudioToStopOnHit;

    public float afterUseMaxDistanceScale = 0.5f;

    /// <summary>
    /// Kept at the beam's far end, with its x scale matching the beam width, in Update.
    /// </summary>
    public Transform laserGfxSphere;

    /// <summary>
    /// First renderer found under animationNode; it alone is tinted by blink and aim, and hidden by
    /// WeaponFinished.
    /// </summary>
    Renderer weaponRenderer;
    
    bool weaponCollected;
    bool aimActive;
    float aimFraction;

    Vector3 startPos;
    Vector3 target;
    Vector3 shootPos;

    float startRotation;
    bool useCounterStarted;
    int useAnimationBeatCounter = 2;
    AudioSource collectedSoundLoop;
    Color startLaserColor;
    float weaponCollectedTime = 0.0f;

    float laserBeamStartWidth = 0.0f;
    float collectBlink = 0.0f;

    bool playPickUpSound = false;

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
        // A player respawn calls Killed, which resets a collected weapon next to the player.
        playerController.Respawned += Killed;

        startPos = transform.position;

        Globals.beatMaster.onBeatPriority += OnBeat;

        // The slow beat source is the BeatListener on this same object.
        var shootBeatSlow = GetComponent<BeatListener>();
        shootBeatSlow.onBeat += OnBeatListener ;

        if (idleTarget == null)
            idleTarget = this.gameObject;

        animationNode[animationNode.clip.name].speed = 2;
        // Starts the clip at its beginning, so the first charge plays from the start.
        animationNode.Rewind();
        startLaserColor = gfxLaser.renderer.material.color;
        startPos = transform.position;
        // Captured before any shot changes the scale; it is also the cast radius.
        laserBeamStartWidth = gfxLaser.transform.localScale.x;

        if (collectedLoopSound)
            collectedSoundLoop = collectedLoopSound.audio;

        weaponRenderer = animationNode.GetComponentInChildren<Renderer>();
    }

    void PlaySound(AudioSource source)
    {
        var d = (Globals.player.transform.position - transform.position).magnitude;
        if (d < 30.0f)
        {
            source.Play();
        }
    }

    public void WeaponFinished()
    {
        weaponFinished = true;
        weaponRenderer.enabled = false;
    }

    bool IsWeaponCollected()
    {
        // True once collected and either more than 1 second has passed or trailer mode is on.
        return (weaponCollected && weaponCollectedTime> 1.0f ) || (weaponCollected && trailerWeaponCollected);
    }

    void OnBeatListener()
    {
        if (weaponFinished)
            return;
        // In trailer mode an inactive weapon ignores beats, so aimBeatOn does not toggle while
        // hidden.
        if (trailerWeaponCollected && !gameObject.active)
            return;

        if (!aimBeatOn)
        {
            aimBeatOn = true;
            // A skip uses up only the charge beat; the next beat takes the fire branch with
            // aimActive false, so nothing fires.
            if (skipNextShoot)
            {
                skipNextShoot = false;
                return;
            }            
            if( IsWeaponCollected() &&
               transform.position.x > arenaEnterPos.position.x)
            {
                aimActive = true;
                // Speed is set again here because Killed sets it to 0.
                animationNode[animationNode.clip.name].speed = 2.0f;
                animationNode.Play();
                chargeSound.Play();
                if(preShotEvent != null)
                {
                    preShotEvent(true);
                }
            }
            else if(IsWeaponCollected() && preShotEvent != null)
            {
                preShotEvent(false);
            }
        }
        else
        {
            aimBeatOn = false;

            if ( IsWeaponCollected() && aimActive)
            {                
                aimActive = false;

                shootAudioToPitch.pitch = 1.0f;
                shootSoundLayer.Stop();
                shootSoundLayer.Play();
                chargeSound.Stop();

                // If the player is dead, the charge is still cleared and the shoot sound still
                // plays, but no cast is made.
                if(weaponCollected && !Globals.player.GetComponent<MyCharacterController>().IsDead())
                    Shoot();
            }
        }
    }

    void Shoot()
    {
        
        var ray = new Ray(transform.position, Vector3.up);
        int LayerPlayer = LayerMask.NameToLayer("Player");
        int LayerIgnorePlayer = 1 << LayerPlayer;
        
        // Casts straight up in world space, up to 20 units, with the beam width as radius,
        // skipping the Player layer; GetClosestHit picks the nearest result.
        var hits = Physics.SphereCastAll(transform.position, laserBeamStartWidth, Vector3.up, 20.0f, ~LayerIgnorePlayer);
        
        var hit = MathUtil.GetClosestHit(hits);
        shootPos = transform.position;

        // With no hit the beam is drawn 100 units long.
        if (hit.collider == null)
            hit.distance = 100.0f;

        Vector3 laserScale = gfxLaser.transform.localScale;
        laserScale.y = hit.distance - 0.2f+laserBeamStartWidth;
        gfxLaser.transform.localScale = laserScale;

        // Centred half the distance above the weapon plus 0.1 + width/2; e.g. distance 4 and width
        // 0.4 place it 2 + 0.3 = 2.3 units up.
        Vector3 pos = transform.position + Vector3.up * hit.distance * 0.5f + Vector3.up * (0.1f + laserBeamStartWidth*0.5f);
        pos.z = gfxLaser.transform.position.z;
        gfxLaser.transform.position = pos;
        laserFraction = 1.0f;

        // A hit on either boss component lowers the shoot pitch, raises hitEvent and stops the
        // trailer audio, if that audio is set.
        if (hit.collider != null && (hit.collider.GetComponent<BossCube>() != null || hit.collider.GetComponent<BossCube4CollisionHelper>() != null))
        {
            shootAudioToPitch.pitch = 0.89f;
                if (hitEvent != null)
                    hitEvent();
            if(trailerAudioToStopOnHit)
                trailerAudioToStopOnHit.Stop();
        }
        else
        {
            if (missEvent != null)
                missEvent();
        }

        if (hit.collider != null)
        {
            // Each IWeaponLaserReceiver on the struck object or its children receives LaserHit,
            // whether or not the shot counted as a hit.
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
        // The pickup sound waits for the next master beat after Collect; the flag is cleared even
        // when PlaySound skips because the player is too far away.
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
            if (useAnimationBeatCounter > 0)
                useAnimationBeatCounter--;
        }
    }

    void Killed()
    {
        // Only a collected weapon is reset. It appears 1 unit above the player and cancels any
        // held shot and aim. Its animation is rewound and frozen until the next charge.
        if (weaponCollected)
        {
            transform.position = Globals.player.transform.position + Vector3.up * 1.0f;
            laserFraction = 0.0f;
            facingFraction = 0.0f;
            followStartUp = 0.0f;
            aimActive = false;
            aimFraction = 0.0f;
            animationNode.Rewind();
            animationNode[animationNode.clip.name].speed = 0.0f;
        }
    }

    void Update()
    {
        UpdateFixedUpdate();

        if (collectBlink > 0)
        {
            // During the blink, laserFraction is not decremented, so the beam fade waits until the
            // blink ends.
            collectBlink = Mathf.Max(0, collectBlink - Time.deltaTime);
                weaponRenderer.material.color = Color.Lerp(Color.black, Color.white, collectBlink);
        }
        else
        {
                weaponRenderer.material.color = Color.Lerp(Color.black, Color.white, aimFraction);
            laserFraction -= Time.deltaTime;
            var laserColor = startLaserColor;
            laserColor.a = Mathf.Max(0.0f, laserFraction);
            gfxLaser.renderer.material.color = laserColor;

            var laserScale = gfxLaser.transform.localScale;
            // The curve is read at 1 - laserFraction: 0 when fired, and past 1 after a second.
            laserScale.x = laserBeamStartWidth * laserWidthAnimation.Evaluate(1.0f - laserFraction);
            gfxLaser.transform.localScale = laserScale;

            var sphereTargetPos = gfxLaser.transform.position;
            // Half the beam's length past its centre is its far end; e.g. centre y 2.3 and length
            // 4.2 put the sphere at y 4.4.
            sphereTargetPos.y += gfxLaser.transform.localScale.y*0.5f;
            laserGfxSphere.transform.position = sphereTargetPos;

            var sphereScale = laserGfxSphere.localScale;
            sphereScale.x = laserScale.x;
            laserGfxSphere.localScale = sphereScale;
        }
    }

    public void SkipNextShoot()
    {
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
            // at 2 * |facing - facingFraction| per second, clamped to [-1, 1].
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

        // While laserFraction is at least 0.5, the weapon eases toward the firing spot instead of
        // following.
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
            var xDistance = Mathf.Abs(Globals.player.transform.position.x - transform.position.x);
            var yDistance = Mathf.Abs(Globals.player.transform.position.y - transform.position.y);
            // The approach starts once the player is within 12 units in x and 50 in y, and it
            // never turns off again.
            if (xDistance < 12.0f && yDistance < 50.0f)
            {
                enterScene = true;
            }
        }
        else
        {
            // InverseLerp clamps progress to 0..1 from startPos.y to the target's y; the curve
            // value times 18 gives the speed in units per second.
            var f = Mathf.InverseLerp(startPos.y, enterSceneTarget.position.y, transform.position.y);
            var speed = enterSceneSpeedCurve.Evaluate(f) * 18.0f;
            transform.position = Vector3.MoveTowards(transform.position, enterSceneTarget.position, speed * Time.deltaTime);
        }
    }

    void UpdateFixedUpdate()
    {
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
        // Repeated triggers are ignored once collected. Each PlayMakerFSM here receives the event,
        // and the blink is skipped in trailer mode.
        if (!weaponCollected)
        {
            weaponCollected = true;
            playPickUpSound = true;

            var all_our_fsms = GetComponents<PlayMakerFSM>();
            foreach (var fsm in all_our_fsms)
                fsm.Fsm.Event("_WeaponCollected");
            if (!trailerWeaponCollected)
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
    public event WeaponEvent hitEvent;
    public event WeaponEvent missEvent;
    public delegate void WeaponEventBool(bool b);
    /// <summary>
    /// true when a charge starts; false on a charge beat where a collected weapon may not fire yet.
    /// </summary>
    public event WeaponEventBool preShotEvent;

}
