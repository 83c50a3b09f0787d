/*
 * Runs a boss that sleeps until started, enters to its placed position, then chases the player
 * sideways at a bobbing height and fires paired bullets on the music beat. A weak-point hit stuns
 * it. A later WeakPointReleased call applies the damage, knocks the boss toward the player and
 * counts the hit, and when the counter reaches 4 the boss fades out and dies. The damaged state
 * ends on a specific beat index from Globals.beatMaster, handled in OnBeat. State changes go out
 * to PlayMaker FSMs on the object, and a player respawn restarts the chase with the counter at 1.
 */
using UnityEngine;




public class LaserHoverBoss : MonoBehaviour
{
    public float startUpDistance = 10;
    private Vector3 startPos;

    public float maxSpeed = 6;
    public float minSpeed = 2;
    public float maxSpeedDistance = 10;

    private Vector3 currentVelocity;

    public GameObject laserBeams;
    public GameObject collision;
    public GameObject weakPointLeft;
    public GameObject weakPointRight;
    public GameObject bulletPrefab;
    public GameObject damageSound;
    public GameObject weakPointHitSound;

    private MyState myState;
    private const float damageTime = 2.5f;
    private Color startColor;
    private Color weakPointStartColor;
    /// <summary>
    /// Starts at 0 and a respawn sets it to 1. Values above 1 enable bullet volleys and change
    /// which beat ends the damage state, and 4 starts the death.
    /// </summary>
    private int damageCounter;

    enum MyState
    {
        Idle,
        Sleeping,
        EnterScene,
        ChasePlayer,
        Stunned,
        Damaged,
        Dying,
        Dead,
    }

    void Start() 
    {
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Respawned += PlayerRespawedHandler;

        startPos = transform.position;

        laserBeams.SetActive(false);
        startColor = collision.renderer.material.color;
        weakPointStartColor = weakPointLeft.renderer.material.color;
        Globals.beatMaster.onBeat += OnBeat;
        // FixedUpdate has no case for Sleeping or Dead, so the boss stays still in both until
        // another call changes the state.
        myState = MyState.Sleeping;
    }

    void OnBeat(int index)
    {
        // Leaving the damage state needs waitForBeat, which UpdateDamaged sets once its timer
        // expires. The boss then leaves on beat 8 if the counter is above 1, or on beat 0 when it
        // is 1. For example, the first release from a fresh start leaves the counter at 1, so beat
        // 0 is awaited.
        if (myState == MyState.Damaged && waitForBeat)
        {
            if (damageCounter > 1 && index == 8)
                ExitDamageState();
            else if (damageCounter == 1 && index == 0)
                ExitDamageState();
        }
        // Volleys start only from the second counted hit; one bullet leaves each weak point, the
        // left one with direction -1 and the right with +1.
        if( myState == MyState.ChasePlayer && damageCounter > 1 && index == 8 )
        {
            GameObject bigBullet = Instantiate(bulletPrefab) as GameObject;
            bigBullet.transform.position = weakPointLeft.transform.position;
            bigBullet.GetComponent<LaserHoverChaseBullet>().SetMovementDirection(-1.0F);

            GameObject bigBullet2 = Instantiate(bulletPrefab) as GameObject;
            bigBullet2.transform.position = weakPointRight.transform.position;
            bigBullet2.GetComponent<LaserHoverChaseBullet>().SetMovementDirection(1.0F);
        }
    }

    void PlayerRespawedHandler()
    {
        // Respawns are ignored before the fight starts and once dying has begun.
        if (myState != MyState.Idle && myState != MyState.Sleeping && myState != MyState.Dying && myState != MyState.Dead)
        {
            // Reappears 2 units right of its placed position and then pauses for 1.5 s, because
            // UpdateChasePlayer returns early while respawnTimer is positive.
            transform.position = startPos + Vector3.right*2;

            currentVelocity = Vector3.zero;
            respawned = true;
            respawnTimer = 1.5F;
            laserBeams.SetActive(true);
            weakPointLeft.active = true;
            weakPointRight.active = true;
            weakPointLeft.renderer.material.color = weakPointStartColor;
            weakPointRight.renderer.material.color = weakPointStartColor;
            myState = MyState.ChasePlayer;
            waitForBeat = false;
            collision.renderer.material.color = startColor;
            // Resetting to 1 instead of 0 means three more releases kill the boss after a respawn,
            // and volleys resume after the next one.
            damageCounter = 1;
        }
    }

    /// <summary>
    /// Both sides share this path: the boss holds still in Stunned, with lasers off and weak points
    /// white, until WeakPointReleased is called.
    /// </summary>
    void WeakPointHit()
    {
        myState = MyState.Stunned;
        laserBeams.SetActive(false);
        weakPointLeft.renderer.material.color = Color.white;
        weakPointRight.renderer.material.color = Color.white;
        weakPointHitSound.audio.Play();
        foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("_WeakPointHit");
        }
    }

    public void WeakPointReleased()
    {
        // Does nothing unless the boss is stunned, so a release without a prior hit, or a repeated
        // release, is ignored.
        if (myState != MyState.Stunned) return;
        myState = MyState.Damaged;
        Vector3 dir = Globals.player.GetComponent<MyCharacterController>().transform.position - transform.position;
        dir.Normalize();
        // Knockback of 8 units/s toward the player, skipped for the first hit from a fresh start
        // while the counter is still 0.
        if (damageCounter > 0)
        {
            currentVelocity = dir * 8;
        }
        damagedTimer = damageTime;
        weakPointLeft.active = false;
        weakPointRight.active = false;
        weakPointLeft.renderer.material.color = weakPointStartColor;
        weakPointRight.renderer.material.color = weakPointStartColor;
        damageCounter++;
        damageSound.audio.Play();
        foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("_WeakPointReleased");
        }

        // Dying replaces the Damaged state set above, so the damage timer and the beat wait never
        // run for the final hit.
        if (damageCounter == 4)
        {
            myState = MyState.Dying;
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_Dying");
            }
        }
    }

    public void LeftWeakPointHit()
    {
        WeakPointHit();
    }

    public void RightWeakPointHit()
    {
        WeakPointHit();
    }

    public void StartBoss()
    {
        currentVelocity = Vector3.zero;
        myState = MyState.EnterScene;
        laserBeams.SetActive(true);
    }

    public void StartChaseState()
    {
        myState = MyState.ChasePlayer;
    }

    bool respawned = false;
    float respawnTimer = 0;
    /// <summary>
    /// Besides the entry check, this counts down a respawn pause and then re-arms the weak points
    /// and switches to the chase; respawned is only read here.
    /// </summary>
    void UpdateEnterScene()
    {
        // Entry counts as done within 0.1 units of startPos; the event repeats each step while the
        // boss stays inside that radius.
        bool reachedTarget = UpdateMovement(startPos, 0.1F);
        if (reachedTarget)
        {
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_BossEntered");
            }
        }

        if (respawned)
        {
            respawnTimer -= Time.deltaTime;
            if (respawnTimer <= 0)
            {
                respawned = false;
                weakPointLeft.active = true;
                weakPointRight.active = true;
                StartChaseState();
            }
        }
    }

    void UpdateChasePlayer()
    {
        // During the respawn pause UpdateMovement is not called, so the boss does not move at all.
        if (respawnTimer > 0)
        {
            respawnTimer -= Time.deltaTime;
            return;
        }
        // Turns the lasers back on for a chase entered through StartChaseState, after WeakPointHit
        // has switched them off.
        if (!laserBeams.active)
        {
            laserBeams.SetActive(true);
        }
        Vector3 targetPos = Globals.player.transform.position;
        // Height follows startPos plus a ±1 bob rather than a height curve.
        targetPos.y = startPos.y + Mathf.Sin(Time.time * 2);
        UpdateMovement(targetPos, 0);
    }

    bool waitForBeat;
    /// <summary>
    /// Called only from OnBeat; restores the lasers and weak points and tells the FSMs the chase
    /// has resumed.
    /// </summary>
    void ExitDamageState()
    {
        laserBeams.SetActive(true);
        myState = MyState.ChasePlayer;
        weakPointLeft.active = true;
        weakPointRight.active = true;
        waitForBeat = false;
        foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("_ChasePlayer");
        }
        return;
    }
    float damagedTimer;
    void UpdateDamaged()
    {
        damagedTimer -= Time.deltaTime;
        Vector3 destination = transform.position;
        // Keeps the current x while easing back to the base height, so the horizontal part of the
        // knockback decays.
        destination.y = startPos.y;
        UpdateMovement(destination, 0);
        float lerp = Mathf.InverseLerp(damageTime, 0, damagedTimer);
        collision.renderer.material.color = Color.Lerp(startColor, Color.red, 1.0F - lerp);
        // The timer only arms waitForBeat and the exit comes on the next matching beat in OnBeat,
        // so the damage phase lasts at least 2.5 s.
        if (!waitForBeat && damagedTimer <= 0)
        {
            waitForBeat = true;
        }
    }

    void UpdateStunned()
    {
        UpdateMovement(transform.position, 0);
    }

    float dyingTimer = 3.0F;
    void UpdateDying()
    {
        Vector3 destination = transform.position;
        destination.y = startPos.y;
        UpdateMovement(destination, 0);
        dyingTimer -= Time.deltaTime;
        // Runs from 0 to 1 as the timer falls from 3 to 0, fading the body from red to black; with
        // 1.5 s left it is halfway.
        float lerp = 1.0F - Mathf.InverseLerp(0, 3, dyingTimer);
        collision.renderer.material.color = Color.Lerp(Color.red, Color.black, lerp);
        if (dyingTimer <= 0)
        {
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_Dead");
            }
            // Dead has no FixedUpdate case, so after the collision object is disabled the boss
            // stops moving for good.
            collision.active = false;
            myState = MyState.Dead;
        }   
    }

    /// <summary>
    /// Eases currentVelocity toward a wanted velocity whose speed is Lerp(minSpeed, maxSpeed, |dx|
    /// / maxSpeedDistance), with the parameter clamped. With the defaults a gap of 10 or more gives
    /// the full 6 units/s. Returns true when the new position is within reachedDistance of the
    /// target.
    /// </summary>
    private bool UpdateMovement(Vector3 targetPos, float reachedDistance)
    {
        Vector3 accelDir = targetPos - transform.position;
        float horizontalDistance = Mathf.Abs(accelDir.x) + 0.000001F;
        float speedParam = horizontalDistance / maxSpeedDistance;

        float speed = Mathf.Lerp(minSpeed, maxSpeed, speedParam);

        Vector3 newV = accelDir.normalized * speed;

        Vector3 accel = (newV - currentVelocity);
        currentVelocity = currentVelocity + accel * 2.0f * Time.deltaTime;
        transform.position = transform.position + currentVelocity * Time.deltaTime;

        if ((transform.position - targetPos).magnitude <= reachedDistance)
        {
            return true;
        }
        return false;
    }

    void FixedUpdate()
    {
        switch (myState)
        {
            case MyState.Idle:
                break;
            case MyState.EnterScene:
                UpdateEnterScene();
                break;
            case MyState.ChasePlayer:
                UpdateChasePlayer();
                break;
            case MyState.Stunned:
                UpdateStunned();
                break;
            case MyState.Damaged:
                UpdateDamaged();
                break;
            case MyState.Dying:
                UpdateDying();
                break;
            default:
                break;
        }
    }
}
