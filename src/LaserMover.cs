using UnityEngine;

/// <summary>
/// Shuttles objectToMove between target1 and target2, one leg for each beat of the BeatListener
/// chosen by jumpType. MoveToTarget records the start point and the travel time, which is distance
/// divided by moveSpeed. UpdateMove then lerps along the leg using time from the beat master's
/// deltaTime. Without a rigidbody it runs every frame from Update; with one it runs from
/// FixedUpdate through MovePosition, only while moving. A beat reset parks the object idle on
/// target1.
/// </summary>
public class LaserMover : MonoBehaviour {

	public enum JumpType {
		jumpA,
		jumpB,
		jumpC
	}

	public JumpType jumpType;


	public BeatListener jumpBeatA;
	public BeatListener jumpBeatB;
	public BeatListener jumpBeatC;
	public float moveSpeed = 3;
	public GameObject objectToMove;
	public GameObject target1;
	public GameObject target2;
	private int currentTargetId = 1;
	private Vector3 moveStartPos;
	private float timeToReachTarget;
	private float timer;
	private Color readyColor;
	private enum MyState {
		idle,
		moveUp,
		moveDown
	}
	private MyState myState;
	private GameObject gfx;
	private float moveDelay;
	private const float moveDelayConst = 0.04f;
	private float targetColorBlend;
	private float colorBlend;

	// Use this for initialization
	void Start () {
		if(jumpType == JumpType.jumpA) {
			jumpBeatA.onBeat += OnBeat;
		}
		else if(jumpType == JumpType.jumpB) {
			jumpBeatB.onBeat += OnBeat;
		}
		else if(jumpType == JumpType.jumpC) {
			jumpBeatC.onBeat += OnBeat;
		}

		
		Globals.beatMaster.onBeatReset += Reset;
		
		// This object itself is placed on target1; objectToMove falls back to this object when
		// unset.
		transform.position = target1.transform.position;

		if(objectToMove == null)
			objectToMove = gameObject;
	}
	
	void Reset() {
		timer = 0;
		objectToMove.transform.position = target1.transform.position;
		myState = MyState.idle;
		currentTargetId = 1;
		timeToReachTarget = 0;
	}
	
	/// <summary>
	/// A beat that arrives mid-leg reverses the motion from wherever the object is now, because
	/// MoveToTarget takes the current position as the new start.
	/// </summary>
	void OnBeat() {
		if(currentTargetId == 1) {
			MoveTo2();
		}
		else {
			MoveTo1();
		}
	}

	// Update is called once per frame
	void Update () {
		
		if(myState == MyState.idle) {
			targetColorBlend = 0;
		}
		else {
			targetColorBlend = 1;
		}
		if(Mathf.Abs(targetColorBlend-colorBlend) > 0)
			colorBlend = Mathf.Clamp(colorBlend + Mathf.Sign(targetColorBlend-colorBlend)*Time.deltaTime*5, 0, 1);
		
		if(objectToMove.rigidbody == null)
			UpdateMove();
		
	}
	
	private void MoveTo2() {
		MoveToTarget(target2);
		currentTargetId = 2;
		myState = MyState.moveUp;
	}
	
	private void MoveTo1() {
		MoveToTarget(target1);
		currentTargetId = 1;
		myState = MyState.moveDown;
	}
	
	private void MoveToTarget(GameObject t) {
		moveStartPos = objectToMove.transform.position;
		Vector3 diff = objectToMove.transform.position - t.transform.position;
		// Travel time is distance / speed; for example, 6 units at moveSpeed 3 gives 2 s.
		timeToReachTarget = diff.magnitude / moveSpeed;
		
		timer = 0;
	}
	
	private void UpdateMove() {
		moveDelay -= Time.deltaTime;
		if(moveDelay >= 0) 
			return;


		Vector3 targetPos=Vector3.zero;
		if(currentTargetId == 1) {
			targetPos = target1.transform.position;
		}
		else if(currentTargetId == 2) {
			targetPos = target2.transform.position;
		}

		// Progress uses the beat master's delta rather than Time.deltaTime, so movement follows
		// the beat clock.
		timer += Globals.beatMaster.deltaTime;

		Vector3 oldPos = objectToMove.transform.position;
		// The fraction is capped at 1, so the object lands exactly on the target and stays there
		// once the timer passes the travel time.
		Vector3 newPos = Vector3.Lerp(moveStartPos, targetPos, Mathf.Min(1, timer/timeToReachTarget));
		if(objectToMove.rigidbody) {
			objectToMove.rigidbody.MovePosition(newPos);
		}
		else {
			objectToMove.transform.position = newPos;
		}
		// Going idle stops the FixedUpdate path for rigidbody objects until the next beat.
		if(timer >= timeToReachTarget) {
			myState = MyState.idle;
		}
	}

	void FixedUpdate() {
		
		Vector3 oldPos = objectToMove.transform.position;
		
		if(objectToMove.rigidbody) {
			
			if(myState == MyState.moveUp || myState == MyState.moveDown) {
				UpdateMove();
			}

		}
		
		
	
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(target1.transform.position, target2.transform.position);
	}
}
