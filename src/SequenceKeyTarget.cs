/*
 * On each beat from its BeatListener, restarts a walk through the children of stepsParent.
 * FixedUpdate moves one child every timePerStep seconds. It also keeps key.overridedMoveSpeed at
 * 18 while the key is free and at 0 once it is collected or in use.
 */
using UnityEngine;

public class SequenceKeyTarget : MonoBehaviour {

	public Key key;
	public Transform stepsParent;
	public float timePerStep;

	void Start () {
		BeatListener listener = GetComponent<BeatListener>();
		listener.onBeat += OnBeat;
		steps = stepsParent.GetChildCount();
	}

	int steps;

	int stepCount;
	bool doneMoving = true;
	bool moveRight;

	float timer;

	void OnBeat() {

		key.overridedMoveSpeed = 18.0f;
		timer = timePerStep;
		stepCount = 0;
		doneMoving = false;
	}
	
	void FixedUpdate () {

		if (key.IsKeyCollected() || key.IsKeyInUse()) {
			if (key.overridedMoveSpeed > 0.0f) {
				key.overridedMoveSpeed = 0.0f;
			} 
		} else {
			if (key.overridedMoveSpeed == 0.0f) {
				key.overridedMoveSpeed = 18.0f;
			}
		}

		
		timer -= Time.deltaTime;
		if (timer <= 0.0f && !doneMoving) {

			int index = stepCount;
			if (moveRight) {
				// With moveRight the walk runs from the last child down, otherwise from child 0
				// up.
				index = steps - stepCount - 1;
			}

			transform.position = stepsParent.GetChild(index).position;
			// At child 0 the uncollected key is snapped onto this object.
			if (index == 0 && !key.IsKeyCollected()) {
				key.transform.position = transform.position;
			}
			stepCount ++;
			timer = timePerStep;

			
			// Stops after one move per child.
			if (stepCount >= steps) {
				doneMoving = true;
			}
		}
			
	}
}
