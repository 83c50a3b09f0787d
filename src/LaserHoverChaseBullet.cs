/*
 * Moves the bullet along world x through its rigidbody at movementSpeed times directionSign each
 * physics step. After touching solid geometry it keeps moving but shrinks every step, and destroys
 * itself once its x scale reaches zero.
 */
using UnityEngine;

public class LaserHoverChaseBullet : MonoBehaviour {

	public float movementSpeed = 8;
	public float directionSign;

	private bool solidWallHit;

	private Vector3 hitPos;

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		if (!solidWallHit) {
			rigidbody.MovePosition(transform.position + Vector3.right * movementSpeed * Time.fixedDeltaTime * directionSign);
		} else {
			rigidbody.MovePosition(transform.position + Vector3.right * movementSpeed * Time.fixedDeltaTime * directionSign);
			// The scale halves and x loses the step distance. With x scale 1, speed 8 and a step
			// of 0.02, x goes 0.34, then 0.01, then below zero, so the bullet is destroyed on the
			// third step.
			Vector3 newScale = transform.localScale * 0.5f;
			newScale.x -= movementSpeed * Time.fixedDeltaTime;
			transform.localScale = newScale;
			if (transform.localScale.x <= 0.0f) {
				GameObject.Destroy(gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider c) {
		// Counts as solid only a non-trigger collider without a rigidbody whose parent is absent
		// or lacks a LaserHoverBoss component, so parts of that boss are passed through.
		if (!c.isTrigger && c.attachedRigidbody == null && (c.transform.parent == null || c.transform.parent.GetComponent<LaserHoverBoss>() == null)) {
				this.solidWallHit = true;
				hitPos = this.transform.position + Vector3.right * movementSpeed * Time.fixedDeltaTime * directionSign;
		}
	}

	public void SetMovementDirection(float dirSign) {
		directionSign = dirSign;
	}
}
