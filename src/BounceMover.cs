/*
 * Bounce throws the object along the line from its start toward the target, and each fixed step
 * pulls its speed back toward -speed so it falls back to the start. Travel is clamped between the
 * start and the target.
 */
using UnityEngine;

public class BounceMover : MonoBehaviour {
	
	public float speed = 3.0f;
	public float accel = 3.0f;
	
	public GameObject objectToMove;
	public GameObject target;
	
	Vector3 startPos;

	private float velocity = 0;
	private float translation = 0;
	private float distance = 0;
	
	private AudioSource movementSound;
	
	
	// Use this for initialization
	void Start () {
		startPos = transform.position;
		distance = (startPos - target.transform.position).magnitude;
		
		if (objectToMove == null) {
			objectToMove = gameObject;	
		}
		
		LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
		// Subtracting Vector3.back pushes the drawn track one unit along +z.
		lineRenderer.SetPosition(0, startPos-Vector3.back);
		lineRenderer.SetPosition(1, target.transform.position-Vector3.back);		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Bounce() {
		velocity = speed;
	}
	
	void UpdateMove() {
		float targetVelocity = -speed;
		float diff = targetVelocity - velocity;
		
		float accelAmount = accel*Time.deltaTime;
		
		// Caps the change so velocity lands exactly on -speed instead of overshooting.
		if (accelAmount > Mathf.Abs(diff)) {
			accelAmount = Mathf.Abs(diff);	
		}
		
		velocity += Mathf.Sign(diff)*accelAmount;
		
		
		translation += velocity*Time.deltaTime;
		
		// Reaching the start stops it dead; with speed 3 and accel 3 a bounce peaks about 1.5
		// units out after one second.
		if (translation < 0) {
			translation = 0;
			velocity = 0;
		}
		else if (translation > distance) {
			translation = distance;
		}
	
		Vector3 moveEnd = startPos + (target.transform.position-startPos).normalized*translation;
		
		if (objectToMove.rigidbody) {
			objectToMove.rigidbody.MovePosition(moveEnd);
		}
		else {
			objectToMove.transform.position = moveEnd;
		}
	}
	
	void FixedUpdate() {
		UpdateMove();
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(gameObject.transform.position, target.transform.position);
	}
}
