/*
 * Moves an object in a straight line between two targets at moveSpeed. MoveTo2 sends it to the
 * second target in the active color, and MoveTo1 sends it back to the first in the ready color.
 * Start snaps this object to the first target and draws the track. FixedUpdate advances the move
 * until its computed time runs out, then stops the sound and returns to idle. Reset jumps straight
 * back to the first target.
 */
using UnityEngine;

public class HoldMover : MonoBehaviour {

	enum MyState {
		idle,
		moving
	};
	
	public float moveSpeed = 3.0f;
	
	public GameObject objectToMove;
	public GameObject target1;
	public GameObject target2;
	
	Vector3 startPos;
	
	float timeToReachTarget;
	float timer;
	
	Color readyColor;
	Color activeColor;
	
	MyState myState = MyState.idle;
	
	/// <summary>
	/// Which target UpdateMove heads for, 1 or 2.
	/// </summary>
	int currentTargetId = 1;
	
	AudioSource movementSound;
	
	// Use this for initialization
	void Start () {
		readyColor = renderer.material.color;		
		activeColor = ((Material)Resources.Load("Materials/Mechanisms/Blocks/moverCharged")).color;
	
		transform.position = target1.transform.position;	
		
		if (objectToMove == null) {
			objectToMove = gameObject;	
		}
		
		LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
		lineRenderer.SetPosition(0, target1.transform.position-Vector3.back);
		lineRenderer.SetPosition(1, target2.transform.position-Vector3.back);		
		
		GameObject soundObj = Instantiate(Resources.Load("Prefabs/Sounds/Blocks/MoverMovementSound")) as GameObject;
		soundObj.transform.parent = transform;
		movementSound = soundObj.GetComponent<AudioSource>();
		movementSound.transform.position = transform.position;
	}
	
	void PlaySound(AudioSource source) {
		float dist = (Camera.mainCamera.transform.position - transform.position).magnitude;
		
		// Sound plays only within 50 units of the camera.
		if (dist < 50) {
			source.Play();
		}
	}
	
	void Reset() {
		objectToMove.transform.position = target1.transform.position;
		movementSound.Stop();
		myState = MyState.idle;
		renderer.material.color = readyColor;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void MoveTo2() {
		MoveToTarget(target2);
		currentTargetId = 2;
		renderer.material.color = activeColor;
	}
	
	void MoveTo1() {
		MoveToTarget(target1);
		currentTargetId = 1;
		renderer.material.color = readyColor;
	}
	
	void MoveToTarget(GameObject t) {
		myState = MyState.moving;
	
		startPos = objectToMove.transform.position;
		
		Vector3 dif = objectToMove.transform.position-t.transform.position;
		
		// Travel time comes from distance and speed: 6 units at speed 3 gives 2 seconds.
		timeToReachTarget = dif.magnitude/moveSpeed;
		timer = 0;
		
		PlaySound(movementSound);
	}

	void UpdateMove() {
		
		Vector3 target = Vector3.zero;
		
		if (currentTargetId == 1) {
			target = target1.transform.position;
		}
		else if (currentTargetId == 2) {
			target = target2.transform.position;
		}
		
		timer += Time.deltaTime;
		
		// The target position is reread every step, so a moving target is followed. With a
		// zero-length move the ratio becomes infinite and Min clamps it to 1.
		Vector3 moveEnd = Vector3.Lerp(startPos, target, Mathf.Min(1, timer/timeToReachTarget));
		if (objectToMove.rigidbody) {
			objectToMove.rigidbody.MovePosition(moveEnd);
		}
		else {
			objectToMove.transform.position = moveEnd;
		}
		
		
		if (timer >= timeToReachTarget) {
			movementSound.Stop();
			myState = MyState.idle;
		}
	}
	
	void FixedUpdate() {
		if (myState == MyState.moving) {
			UpdateMove();	
		}
	}	
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(target1.transform.position, target2.transform.position);
	}
}
