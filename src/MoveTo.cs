/*
 * Moves an object, this one by default, in a straight line at constant speed toward one of two
 * targets, timed by the beat master's delta time in FixedUpdate. On arrival it sends "_Reached1"
 * or "_Reached2" to every PlayMaker FSM on this object and waits waitTime. It then goes idle, or
 * heads for the other target if that target's moveBack flag is set, so both flags make it go back
 * and forth. OnMoveTo1 and OnMoveTo2 start moves from outside.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour 
{
	public bool autoStart = true;
	public float moveSpeed = 3;

	public bool moveBack1 = false;
	public bool moveBack2 = false;

	public float waitTime = 1;

	public GameObject objectToMove;

	public GameObject target1;
	public GameObject target2;
	
	Vector3 startPos;
	
	float timeToReachTarget;
	float timer;

	int currentTargetId = 1;
    //0 = none, 1 = target 1, 2 = target 2;

    enum MyState
	{
		idle,
		moving,
		waiting
	}

	MyState myState;
	
	// Use this for initialization
	void Start () 
	{
		if( objectToMove == null )
			objectToMove = this.gameObject;

		if( autoStart )
		{
			MoveTo1();
		}
	}

	public void Reset()
	{
		myState = MyState.idle;
		// This snaps to target 1 and goes idle, but leaves currentTargetId as it was.
		objectToMove.transform.position = target1.transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void OnMoveTo1 ()
	{
		MoveTo1 ();
	}

	public void OnMoveTo2 ()
	{
		MoveTo2 ();
	}

	void MoveTo2 ()
	{
		MoveToTarget( target2 );
		currentTargetId = 2;
	}
	
	void MoveTo1 ()
	{
		MoveToTarget( target1 );
		currentTargetId = 1;
	}

	void MoveToTarget( GameObject t )
	{
		myState = MyState.moving;
		
		startPos = objectToMove.transform.position;
		
		Vector3 difference = objectToMove.transform.position - t.transform.position;
		
		// A distance of 6 at speed 3 takes 2 seconds; a zero distance takes no time, and UpdateMove
		// puts the object on the target at once.
		timeToReachTarget = difference.magnitude / moveSpeed;
		
		timer = 0;

	}
	
	void UpdateMove()
	{
		Vector3 target = Vector3.zero;
		if( currentTargetId == 1 )
			target = target1.transform.position;
		else if( currentTargetId == 2 )
			target = target2.transform.position;

		timer += Globals.beatMaster.deltaTime;
		
		// The start position is fixed when the move begins, but the target is read each step, so a
		// moving target is still reached when the time runs out.
		Vector3 lerpedPos = Vector3.Lerp( startPos, target, timeToReachTarget > 0 ? Mathf.Min( 1, timer / timeToReachTarget) : 1 );
		// A rigidbody is moved with MovePosition so that physics sees the motion.
		if( objectToMove.rigidbody )
        {
			objectToMove.rigidbody.MovePosition(lerpedPos);
        }
		else
        {
			objectToMove.transform.position = lerpedPos;
        }

		if( timer >= timeToReachTarget )
		{
            myState = MyState.waiting;

			// The same timer is reused for the wait and counts down from waitTime.
			timer = waitTime;

			if( currentTargetId == 1 )
			{
				PlayMakerFSM[] fsms = gameObject.GetComponents<PlayMakerFSM>();
				foreach(PlayMakerFSM fsm in fsms)
				{
					fsm.Fsm.Event("_Reached1");
				}
			}
			else if ( currentTargetId == 2)
			{
				PlayMakerFSM[] fsms = gameObject.GetComponents<PlayMakerFSM>();
				foreach(PlayMakerFSM fsm in fsms)
				{
					fsm.Fsm.Event("_Reached2");
				}
			}
		}
		
	}

	void UpdateWaiting ()
	{
		timer -= Globals.beatMaster.deltaTime;
		
		if( timer <= 0 )
		{
			if( (currentTargetId == 1 && !moveBack1) ||
			   (currentTargetId == 2 && !moveBack2))
			{
				myState = MyState.idle;
			}
			else
			{
				// Target ids cycle 1, 2, 1.
				currentTargetId++;
				
				if( currentTargetId > 2 )
				{
					currentTargetId = 1;				
				}

                if ( currentTargetId == 1 )
                {
                    MoveTo1();
                }
                else 
                {
                    MoveTo2();
                }
            }
		}

	}

	void FixedUpdate () 
	{
		if( myState == MyState.moving)
			UpdateMove();
		else if( myState == MyState.waiting)
		{
			UpdateWaiting();
		}
	}
}
