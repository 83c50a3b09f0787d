/*
 * A block that switches between two scales on each beat of its own BeatListener. It also shuttles
 * between target1 and target2 whenever either of two other beat listeners fires. Scaling runs
 * through the myState delegate, which Update calls each frame. Movement runs in FixedUpdate and
 * lerps from the recorded start point to the current target over a time derived from distance and
 * moveSpeed. FixedUpdate also feeds logicPos, whose interpolated value Update copies onto
 * objectInterpolateGfx together with the scale. GetGroundVelocity reports the movement velocity,
 * and a global beat reset puts scale, position and direction back to their starting values.
 */
using UnityEngine;

public class ScaleBeatMover : MonoBehaviour,IGroundVelocity
{
    enum MyMoveState
    {
        idle,
        moveUp,
        moveDown
    }

    /// <summary>
    /// A per-frame scaling step. myState holds ScaleUpState, ScaleDownState or null while the block
    /// rests at either size.
    /// </summary>
    public delegate void MyState();
    public float ScaleSpeed =3f;
    public bool startSmall = true;
    public Renderer moverTrackGfx;
    /// <summary>
    /// The large size. The small size is startScale, the localScale captured in Start.
    /// </summary>
    public Vector3 targetScale;
    public GameObject killerBlock;
    public bool stayKillerInSmallSize;
    public Transform target1;
    public Transform target2;
    public BeatListener startMoveBeatListener;
    public BeatListener firstMoveBeatListener;

    MyState myState;
    float timer;

    Vector3 startScale;
    Vector3 startPos;
    float scaleTimer;

    /// <summary>
    /// Target last moved toward, either 1 or 2. StartMove reads it to pick the opposite target.
    /// </summary>
    int currentTargetId = 1;
    Vector3 moveStartPos;
    public float moveSpeed = 5f;
    /// <summary>
    /// Distance divided by moveSpeed, e.g. 10 units at 5 gives 2 seconds.
    /// </summary>
    float timeToReachTarget;

    Color moverTrackStartColor;
    Color moverTrackTransparentColor;

    /// <summary>
    /// Set in FixedUpdate and read each Update through GetInterpolated, so the graphics object
    /// moves smoothly between physics steps.
    /// </summary>
    Interpolated<Vector3> logicPos = new Interpolated<Vector3>(Vector3.Lerp);
    public GameObject objectInterpolateGfx;
    public bool isHorizontal;
    MyMoveState myMoveState;
    float moveDelay;
    /// <summary>
    /// Horizontal movers wait this many seconds before moving, and report zero velocity this long
    /// before arriving.
    /// </summary>
    const float moveDelayConst = 0.04f;

    bool isSmall = false;

    

	// Use this for initialization
	void Start () {
        // Both move listeners call StartMove, so a beat from either one reverses direction.
        GetComponent<BeatListener>().onBeat += OnBeat;
        startMoveBeatListener.onBeat += StartMove;
        firstMoveBeatListener.onBeat += StartMove;
        Globals.beatMaster.onBeatReset += this.OnBeatReset;
        

        // Must be read before SetSmall or SetBig writes localScale.
        startScale = transform.localScale;

        if (moverTrackGfx)
        {
            moverTrackStartColor = moverTrackGfx.material.color;
            moverTrackTransparentColor = moverTrackStartColor;
            moverTrackTransparentColor.a = 0f;
        }

        // Snapping to target1 first makes startPos and logicPos begin there, which is where
        // OnBeatReset returns.
        this.transform.position = target1.transform.position;
        logicPos.Current = this.transform.position;
        startPos = this.transform.position;

        if (startSmall)
        {
            SetSmall();
        }
        else
        {
            SetBig();
        }
        // SetSmall and SetBig both hide this renderer and disable the killer, so these lines
        // switch them back on afterwards.
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = true;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
	}

    void OnBeatReset()
    {
        timer = 0f;

        isSmall = false;
        if (startSmall)
        {
            SetSmall();
        }
        else
        {
            SetBig();
        }

        // currentTargetId 1 plus idle state means the next StartMove heads for target2 again.
        transform.position = startPos;
        currentTargetId = 1;
        myMoveState = MyMoveState.idle;
        velocity = Vector3.zero;
        if (moverTrackGfx)
        {
            moverTrackGfx.material.color = moverTrackStartColor;
        }
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = true;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
    }

    void StartMove()
    {
        if (currentTargetId == 1)
        {
            MoveTo2();
        }
        else
        {
            MoveTo1();
        }
    }

    void MoveTo2()
    {
        MoveToTarget(target2.gameObject);
        currentTargetId = 2;
        myMoveState = MyMoveState.moveUp;
        // Fixed at the start of the move and refreshed each step in UpdateMove.
        this.velocity = (target2.transform.position - this.transform.position).normalized * this.moveSpeed;

        // Non-horizontal movers leave moveDelay at or below zero, so UpdateMove starts at once.
        if(isHorizontal)
        {
            moveDelay = moveDelayConst;
        }
    }

    void MoveTo1()
    {
        MoveToTarget(target1.gameObject);
        currentTargetId = 1;
        myMoveState = MyMoveState.moveDown;
        this.velocity = (target1.transform.position - this.transform.position).normalized * this.moveSpeed;

        if(isHorizontal)
        {
            moveDelay = moveDelayConst;
        }
    }

    void MoveToTarget(GameObject t)
    {
        moveStartPos = transform.position;
        Vector3 diffVector = (transform.position - t.transform.position);
        // Duration is distance over speed. A zero distance gives zero time, so the first step
        // completes the move.
        timeToReachTarget = diffVector.magnitude / moveSpeed;
        timer = 0f;
    }

    public bool GetIsSmall()
    {
        return isSmall;
    }

    /// <summary>
    /// isSmall only changes when a scaling run finishes. A beat that arrives mid-run restarts the
    /// same direction with scaleTimer at 0.
    /// </summary>
    void OnBeat()
    {
        if (isSmall)
        {
            StartScaleUp();
        }
        else
        {
            StartScaleDown();
        }
    }

    /// <summary>
    /// End state of shrinking: graphics child hidden, killer off, and myState cleared so Update
    /// stops scaling.
    /// </summary>
    void SetSmall()
    {
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = false;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(false);
        transform.localScale = startScale;
        isSmall = true;
        myState = null;
    }

    /// <summary>
    /// While scaling in either direction, the graphics child is shown and the killer is active.
    /// </summary>
    void StartScaleUp()
    {
        scaleTimer = 0f;
        myState = this.ScaleUpState;
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = true;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
    }

    void ScaleUpState()
    {
        // scaleTimer rises at ScaleSpeed per second, so with 3 a full change takes about a third
        // of a second. Unity's Lerp clamps values past 1.
        scaleTimer += Time.deltaTime*ScaleSpeed;
        transform.localScale = Vector3.Lerp(startScale, targetScale, scaleTimer);

        if (moverTrackGfx)
        {
            // The track fades out as the block grows.
            moverTrackGfx.material.color = Color.Lerp(moverTrackStartColor, moverTrackTransparentColor, scaleTimer);
        }

        // SetBig snaps to the exact final scale and stops the state.
        if (scaleTimer >= 1f)
        {
            SetBig();
        }
    }

    void SetBig()
    {
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = false;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(false);
        transform.localScale = targetScale;
        isSmall = false;
        myState = null;
    }

    void StartScaleDown()
    {
        scaleTimer = 0f;
        myState = this.ScaleDownState;
        objectInterpolateGfx.transform.GetChild(0).renderer.enabled = true;
        this.killerBlock.GetComponent<Killer>().SetKillerEnabled(true);
    }

    void ScaleDownState()
    {
        scaleTimer += Time.deltaTime * ScaleSpeed;
        transform.localScale = Vector3.Lerp(this.targetScale, this.startScale, scaleTimer);

        if (moverTrackGfx)
        {
            
            // The track fades back in as the block shrinks.
            moverTrackGfx.material.color = Color.Lerp(moverTrackTransparentColor, moverTrackStartColor, scaleTimer);
        }

        if (scaleTimer >= 1f)
        {
            
            SetSmall();
        }
    }

    Vector3 velocity = Vector3.zero;
    public Vector3 GetGroundVelocity()
    {
        return velocity;
    }

    void UpdateMove()
    {
        // Counts down every fixed step, including after the delay has already passed.
        moveDelay -= Time.deltaTime;

        if(moveDelay >= 0f)
        {
            return;
        }
        
     
        // Stays at zero only if currentTargetId were neither 1 nor 2.
        Vector3 tempTargetPos = Vector3.zero;
        if (currentTargetId == 1)
        {
            tempTargetPos = target1.transform.position;
        }
        else
            if (currentTargetId == 2)
            {
                tempTargetPos = target2.transform.position;
            }

        // Progress follows the beat master's clock rather than Time.deltaTime. The lerp fraction
        // is capped at 1, so the block stops exactly on the target.
        timer += Globals.beatMaster.deltaTime;

        // Taken before moving and used below for the interpolation sample.
        Vector3 prevPos = this.transform.transform.position;
       

        Vector3 resultPos = Vector3.Lerp(moveStartPos, tempTargetPos, Mathf.Min(1f,timer / timeToReachTarget));

        // With a rigidbody, MovePosition is used so physics sees the motion.
        if(this.transform.rigidbody)
        {
            transform.rigidbody.MovePosition(resultPos);
        }
        else
        {
            this.transform.transform.position = resultPos;
        }
        

        velocity = (tempTargetPos - transform.position).normalized * moveSpeed;

        // Projects one 0.02-second step ahead of the pre-move position.
        logicPos.Current = prevPos + velocity*0.02f;

        // Example: timeToReachTarget 2 means velocity reads zero from timer 1.96 onward.
        if(isHorizontal && (timer >= (timeToReachTarget - moveDelayConst)))
        {
            this.velocity = Vector3.zero;
        }

        // The move ends when timer reaches the full duration, and FixedUpdate then stops calling
        // UpdateMove.
        if (timer>=timeToReachTarget)
        {
            
            myMoveState = MyMoveState.idle;
            this.velocity = Vector3.zero;
        }
       
    }

    void FixedUpdate()
    {
        // Stepped before Current is written for this tick.
        logicPos.FixedUpdate();

        if (myMoveState == MyMoveState.moveUp || myMoveState == MyMoveState.moveDown)
        {

            UpdateMove();
        }
        else
        {
            // While idle, the interpolated graphics stay on the real position.
            logicPos.Current = transform.position;
        }
    }

    void UpdateMoveGFX()
    {
        objectInterpolateGfx.transform.position = logicPos.GetInterpolated();
        // The graphics also copy the current scale.
        objectInterpolateGfx.transform.localScale = this.transform.localScale;
       
    }

	// Update is called once per frame
	void Update ()
    {
        
        if (objectInterpolateGfx)
        {
            UpdateMoveGFX();
        }

	    // Null while resting, so no scaling work happens then.
	    if (this.myState != null)
        {
            myState();
        }

	}
}
