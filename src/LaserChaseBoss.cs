/*
 * Runs a boss that waits raised above its placed position, comes down to it when started, then
 * chases the player sideways while following a height curve. Its state lives in an enum, and
 * FixedUpdate advances the current state each physics step. StartBoss, StartChaseState, StopChase
 * and the two weak-point hit methods change the state from outside. PlayMaker FSMs on the same
 * object get named events when the boss has entered and when its damaged phase ends. Every moving
 * state steers through UpdateMovement, and the player's Respawned event puts an active boss back
 * beside the player.
 */
using UnityEngine;

public class LaserChaseBoss : MonoBehaviour 
{
    /// <summary>
    /// Height above startPos where the boss waits; Start and Reset put it there, and the EnterScene
    /// state eases it back down to startPos.
    /// </summary>
    public float startUpDistance = 10;
    private Vector3 startPos;

    /// <summary>
    /// Speed grows with the horizontal gap and reaches maxSpeed at maxSpeedDistance or more; with
    /// the defaults a gap of 5 gives 2 + (6 - 2) * 0.5 = 4 units/s.
    /// </summary>
    public float maxSpeed = 6;
    public float minSpeed = 2;
    public float maxSpeedDistance = 10;

    /// <summary>
    /// Kept between steps so UpdateMovement eases toward the wanted velocity instead of jumping to
    /// it; weak-point hits overwrite it with a knockback.
    /// </summary>
    private Vector3 currentVelocity;

    public GameObject laserBeams;
    public GameObject collision;
    public GameObject weakPointLeft;
    public GameObject weakPointRight;
    /// <summary>
    /// Its children are height markers read by CalcTargetHeight, which expects them ordered by
    /// increasing x.
    /// </summary>
    public GameObject targetHeights;

    /// <summary>
    /// Picks the side for a respawn: false places the boss respawnDistance to the player's left,
    /// true to the right.
    /// </summary>
    public bool chaseLeft;
    public float respawnDistance = 10;
    public bool respawnBehindPlayer=true;

    private MyState myState;
    private const float damageTime = 3.0f;
    private Color startColor;
    /// <summary>
    /// Captured by StopChase; UpdateStopped keeps this x but still follows the height curve and
    /// bob.
    /// </summary>
    private Vector3 stopPos;

    enum MyState
    {
        Idle,
        EnterScene,
        ChasePlayer,
        Damaged,
        Stopped,
    }

	void Start () 
    {
        MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Respawned += PlayerRespawedHandler;

        startPos = transform.position;
        transform.position = startPos + Vector3.up * startUpDistance;
        laserBeams.SetActive(false);
        // Cached so the damage tint can fade back and a respawn can restore the original colour.
        startColor = collision.renderer.material.color;
	}

    /// <summary>
    /// Returns the boss to its raised waiting pose and Idle; currentVelocity is left as it was, and
    /// StartBoss zeroes it.
    /// </summary>
    void Reset()
    {
        transform.position = startPos + Vector3.up * startUpDistance;
        myState = MyState.Idle;
        laserBeams.SetActive(false);
    }

    void PlayerRespawedHandler()
    {
        // Idle covers both before the fight and after the damage phase has finished, so no
        // reposition happens then.
        if (myState != MyState.Idle && respawnBehindPlayer)
        { 
            Vector3 playerPos = Globals.player.transform.position;
            transform.position = playerPos;
            // The curve height is sampled at the boss's current x, which the previous line has
            // just set to the player's x.
            playerPos.y = CalcTargetHeight();
            if (!chaseLeft)
                transform.position = playerPos + Vector3.left * respawnDistance;
            else
                transform.position = playerPos - Vector3.left * respawnDistance;

            // Cleared so a knockback from before the respawn does not carry over.
            currentVelocity = Vector3.zero;
            myState = MyState.ChasePlayer;
            collision.renderer.material.color = startColor;
            // Both weak points come back, because a hit disables the one that was struck.
            weakPointLeft.active = true;
            weakPointRight.active = true;
        }
    }

    /// <summary>
    /// Shared tail of both hit methods: it notifies every PlayMaker FSM, starts the 3-second damage
    /// timer and turns the lasers off. The caller has already set the knockback velocity.
    /// </summary>
    void WeakPointHit()
    {
        foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
        {
            fsm.Fsm.Event("_BossDamaged");
        }
        damagedTimer = damageTime;
        myState = MyState.Damaged;
        laserBeams.SetActive(false);
    }

    public void LeftWeakPointHit()
    {
        // Knockback of 10 units/s to the right; UpdateDamaged steers toward the boss's own
        // position, so this decays over the following steps.
        currentVelocity = Vector3.right * 10.0f;
        weakPointLeft.active = false;
        WeakPointHit();
    }

    public void RightWeakPointHit()
    {
        currentVelocity = -Vector3.right * 10.0f;
        weakPointRight.active = false;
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

    public void StopChase()
    {
        // Freezes the chase at the current x, which becomes the target for UpdateStopped.
        myState = MyState.Stopped;
        stopPos = transform.position;
    }

    void UpdateEnterScene()
    {
        // Entry counts as done within 0.75 units of startPos; the event fires on every step inside
        // that radius until something else changes the state.
        bool reachedTarget = UpdateMovement(startPos, 0.75F);
        if (reachedTarget)
        {
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_BossEntered");
            }
        }
    }

    /// <summary>
    /// Gives a piecewise-linear height under the boss from the last marker left of it and the next
    /// marker. Example: markers at (0,2) and (10,6) with the boss at x=5 give lerpParam 0.5 and
    /// height 4. Past the last marker that marker's y is returned. Left of every marker,
    /// InverseLerp clamps to 0, so child 0's height is used.
    /// </summary>
    float CalcTargetHeight()
    {
        Transform myPoint = targetHeights.transform.GetChild(0);
        int leftIndex = 0; // left with respect to our position
        // Walks down from the last child and stops at the first one left of the boss; index 0 is
        // never tested because it is the default.
        for( int i = targetHeights.transform.childCount -1; i > 0; i-- )
        {
            if (targetHeights.transform.GetChild(i).position.x < transform.position.x )
            {
                myPoint = targetHeights.transform.GetChild(i);
                leftIndex = i;
                break;
            }
        }
        if (leftIndex == targetHeights.transform.childCount - 1)
        {
            return myPoint.transform.position.y;
        }
        Transform right = targetHeights.transform.GetChild(leftIndex + 1);
        float lerpParam = Mathf.InverseLerp(myPoint.position.x, right.position.x, transform.position.x);
        return Mathf.Lerp(myPoint.position.y, right.position.y, lerpParam);
    }

    void UpdateChasePlayer()
    {
        Vector3 targetPos = Globals.player.transform.position;
        // Bobs ±1 unit around the curve height with a period of pi seconds.
        targetPos.y = CalcTargetHeight()+Mathf.Sin(Time.time*2);
        UpdateMovement(targetPos, 0);
    }

    void UpdateStopped()
    {
        Vector3 targetPos = stopPos;
        targetPos.y = CalcTargetHeight() + Mathf.Sin(Time.time * 2);
        UpdateMovement(targetPos, 0);
    }

    float damagedTimer;
    void UpdateDamaged()
    {
        damagedTimer -= Time.deltaTime;
        // With the target equal to its own position the wanted velocity is zero, so the knockback
        // decays toward rest.
        UpdateMovement(transform.position, 0);
        // Color flashes red on the hit and fades back to startColor as the timer falls from 3 to 0,
        // as on the hover boss.
        float lerp = Mathf.InverseLerp(damageTime, 0, damagedTimer);
        collision.renderer.material.color = Color.Lerp(startColor, Color.red, 1.0F - lerp);
        // When the timer runs out, the FSMs get _BossDestroyed and the boss goes Idle, so later
        // respawns no longer move it.
        if (damagedTimer <= 0)
        {
            foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
            {
                fsm.Fsm.Event("_BossDestroyed");
            }
            myState = MyState.Idle;
        }
    }

    /// <summary>
    /// Speed depends only on the horizontal gap, but direction uses the full 3D gap. Each step
    /// closes 2 * deltaTime of the difference between the current and wanted velocity (4% at a step
    /// of 0.02), then moves by the new velocity. Returns whether the boss is now within
    /// reachedDistance; callers that pass 0 ignore the result.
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
	
	/// <summary>
	/// Time.deltaTime read inside FixedUpdate returns the fixed timestep, so every state update
	/// advances by equal steps.
	/// </summary>
	void FixedUpdate () 
    {
        switch( myState )
        {
            case MyState.Idle:
                break;
            case MyState.EnterScene:
                UpdateEnterScene();
                break;
            case MyState.ChasePlayer:
                UpdateChasePlayer();
                break;
            case MyState.Damaged:
                UpdateDamaged();
                break;
            case MyState.Stopped:
                UpdateStopped();
                break;
            default:
                break;
        }
	}
}
