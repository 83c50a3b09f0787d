using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player. Each fixed step it reads the contacts GroundbasedController gathered, then runs
/// toward the stick, jumps from the ground, falls with its own gravity (or the custom gravity),
/// rides ground that reports a velocity and floats in active float zones.
/// </summary>
public class MyCharacterController : GroundbasedController {
	public delegate void PlayerKilledHandler();
	public event PlayerKilledHandler Killed;
	public event PlayerKilledHandler Respawned;
	public event PlayerKilledHandler jump;

	public VisualPlayer visualPlayer;

	public float movementSpeed = 6;
	public float acceleration = 60;
	public float airAcceleration = 30;
	public float jumpForce = 11;
	public float gravity = 30;
	public float maxFallSpeed = 20;
	/// <summary>
	/// A jump taken while standing on an active jump pad is this much stronger.
	/// </summary>
	public float jumpPadScale = 1.6f;

	float movementSpeedScale = 1;
	float jumpForceScale = 1;
	float accelScale = 1;
	Vector2 customGravity;
	Vector2 velocity;
	float facing = 1;
	bool isDead;
	bool controlPaused;
	bool logicPaused;
	bool jumpHeld;
	float jumpCooldown;
	float moveDisableTimer;
	int jumpPadsInside;
	bool forceMoveActive;
	float forceMoveX;
	List<IFloatPlayer> floatZones = new List<IFloatPlayer>();
	List<Key> currentKeys = new List<Key>();
	List<PowerUp.PowerType> abilities = new List<PowerUp.PowerType>();
	// What the last physics step found, kept for scripts that ask after base.FixedUpdate has
	// cleared the counts.
	bool touchedWallLeft, touchedWallRight, touchedCeiling;

	void Awake() {
		Globals.player = gameObject;
		if (!visualPlayer) {
			visualPlayer = GetComponentInChildren<VisualPlayer>();
		}
		rigidbody.useGravity = false;
	}

	new void FixedUpdate() {
		UpdateMovement();
		touchedWallLeft = noOfLeftWallCollisions > 0;
		touchedWallRight = noOfRightWallCollisions > 0;
		touchedCeiling = noOfCeilingCollisions > 0;
		base.FixedUpdate();
	}

	void UpdateMovement() {
		if (logicPaused) {
			rigidbody.velocity = Vector3.zero;
			return;
		}
		// The physics step may have stopped the body against a wall or the ground.
		velocity = rigidbody.velocity;
		Vector3 groundVelocity = GetGroundVelocity();
		int groundCount = GetGroundVelocityCount();
		if (groundCount > 1) {
			groundVelocity /= groundCount;
		}

		float stick = 0;
		bool jumpPressed = false;
		if (!isDead && !controlPaused) {
			stick = PlayerInput.GetHorizontalStick();
			bool jumpButton = PlayerInput.GetJump();
			jumpPressed = jumpButton && !jumpHeld;
			jumpHeld = jumpButton;
		}
		if (forceMoveActive) {
			float dx = forceMoveX - transform.position.x;
			stick = Mathf.Abs(dx) < 0.05f ? 0 : Mathf.Sign(dx) * Mathf.Min(1, Mathf.Abs(dx) * 4);
		}
		moveDisableTimer -= Time.deltaTime;
		if (moveDisableTimer > 0) {
			stick = 0;
		}
		if (Mathf.Abs(stick) > 0.1f) {
			facing = Mathf.Sign(stick);
		}

		// Runs relative to the ground under the player, so platforms carry him.
		float targetX = stick * movementSpeed * movementSpeedScale + groundVelocity.x;
		if (isDead) {
			targetX = 0;
		}
		float accel = (IsOnGround() ? acceleration : airAcceleration) * accelScale;
		if (moveDisableTimer <= 0 || IsOnGround()) {
			velocity.x = Mathf.MoveTowards(velocity.x, targetX, accel * Time.deltaTime);
		}

		Vector2 down = customGravity == Vector2.zero ? -Vector2.up : customGravity.normalized;
		if (FloatZoneIsActive()) {
			velocity.y = GetFloatSpeed();
		} else {
			velocity += down * gravity * Time.deltaTime;
			if (Vector2.Dot(velocity, down) > maxFallSpeed) {
				velocity -= down * (Vector2.Dot(velocity, down) - maxFallSpeed);
			}
		}

		jumpCooldown -= Time.deltaTime;
		if (jumpPressed && IsOnGround() && jumpCooldown <= 0) {
			PerformJump(groundVelocity);
		}
		rigidbody.velocity = new Vector3(velocity.x, velocity.y, 0);
	}

	void PerformJump(Vector3 groundVelocity) {
		float force = jumpForce * jumpForceScale;
		if (jumpPadsInside > 0) {
			force *= jumpPadScale;
		}
		velocity.y = Mathf.Max(groundVelocity.y, 0) + force;
		// Keeps the contact of this step from counting as ground once the player has left it.
		groundTimer = 0;
		jumpCooldown = 0.1f;
		if (jump != null) {
			jump();
		}
	}

	float GetFloatSpeed() {
		float speed = 0;
		foreach (IFloatPlayer zone in floatZones) {
			if (zone.IsActive()) {
				speed = Mathf.Max(speed, zone.GetFloatSpeed());
			}
		}
		return speed;
	}

	public bool IsOnGround() {
		return groundTimer > 0;
	}

	public bool IsTouchingWallLeft() {
		return touchedWallLeft || noOfLeftWallCollisions > 0;
	}

	public bool IsTouchingWallRight() {
		return touchedWallRight || noOfRightWallCollisions > 0;
	}

	public bool IsTouchingCeiling() {
		return touchedCeiling || noOfCeilingCollisions > 0;
	}

	public Vector2 GetVelocity() {
		return new Vector2(rigidbody.velocity.x, rigidbody.velocity.y);
	}

	public void SetVelocity(Vector2 v) {
		velocity = v;
		rigidbody.velocity = new Vector3(v.x, v.y, 0);
	}

	public float GetFacing() {
		return facing;
	}

	public bool IsDead() {
		return isDead;
	}

	/// <summary>
	/// Raises Killed once; further kills are ignored until the player is resumed after death.
	/// </summary>
	public void Kill() {
		if (isDead) {
			return;
		}
		isDead = true;
		SetVelocity(Vector2.zero);
		if (Killed != null) {
			Killed();
		}
	}

	/// <summary>
	/// Places the player at the spawn position (on the ground below it when asked) and raises
	/// Respawned. Control comes back with ResumeAfterDeath.
	/// </summary>
	public void RespawnPlayerCharacter(Vector3 pos, bool onGround) {
		if (onGround) {
			pos = GetProperGroundSpawnPos(pos, true);
		}
		transform.position = pos;
		SetVelocity(Vector2.zero);
		ClearGroundBodies();
		floatZones.Clear();
		customGravity = Vector2.zero;
		forceMoveActive = false;
		if (Respawned != null) {
			Respawned();
		}
	}

	public void ResumeAfterDeath() {
		isDead = false;
	}

	/// <summary>
	/// The position where the player stands on the first solid ground below pos, or pos itself
	/// when onGround is false or there is no ground within 50 units.
	/// </summary>
	public Vector3 GetProperGroundSpawnPos(Vector3 pos, bool onGround) {
		if (!onGround) {
			return pos;
		}
		float best = float.MaxValue;
		foreach (RaycastHit hit in Physics.RaycastAll(pos, Vector3.down, 50, Physics.DefaultRaycastLayers)) {
			if (!hit.collider.isTrigger && hit.collider.attachedRigidbody != rigidbody && hit.distance < best) {
				best = hit.distance;
			}
		}
		if (best == float.MaxValue) {
			return pos;
		}
		Collider body = transform.GetChild(0).collider;
		float feet = transform.position.y - body.bounds.min.y;
		return new Vector3(pos.x, pos.y - best + feet, pos.z);
	}

	public void PauseControl() {
		controlPaused = true;
	}

	public void ResumeControl() {
		controlPaused = false;
	}

	public void PauseLogic() {
		logicPaused = true;
		SetVelocity(Vector2.zero);
	}

	public void ResumeLogic() {
		logicPaused = false;
	}

	public bool IsLogicPause() {
		return logicPaused;
	}

	public void SetVisible(bool visible) {
		foreach (Renderer r in visualPlayer.GetComponentsInChildren<Renderer>()) {
			r.enabled = visible;
		}
	}

	public void SetAlpha(float alpha) {
		visualPlayer.SetAlpha(alpha);
	}

	public void SetColor(Color c, float fraction) {
		visualPlayer.SetColor(c, fraction);
	}

	public void SetMovementSpeedScale(float scale) {
		movementSpeedScale = scale;
	}

	public void SetJumpForceScale(float scale) {
		jumpForceScale = scale;
	}

	public void SetAccelScale(float scale) {
		accelScale = scale;
	}

	/// <summary>
	/// Zero gives the normal gravity; any other vector turns the gravity that way.
	/// </summary>
	public void SetCustomGravity(Vector2 g) {
		customGravity = g;
	}

	public void SetMoveDisable(float seconds) {
		moveDisableTimer = seconds;
	}

	public void JumpPadEntered() {
		jumpPadsInside++;
	}

	public void JumpPadLeaved() {
		jumpPadsInside = Mathf.Max(0, jumpPadsInside - 1);
	}

	public void EnterFloatZone(IFloatPlayer zone) {
		if (!floatZones.Contains(zone)) {
			floatZones.Add(zone);
		}
	}

	public void ExitFloatZone(IFloatPlayer zone) {
		floatZones.Remove(zone);
	}

	public bool FloatZoneIsActive() {
		foreach (IFloatPlayer zone in floatZones) {
			if (zone.IsActive()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The player walks himself to x, whatever the stick says, until StopForceMoveTo.
	/// </summary>
	public void ForceMoveTo(float x) {
		forceMoveActive = true;
		forceMoveX = x;
	}

	public void StopForceMoveTo() {
		forceMoveActive = false;
	}

	public bool IsForceMoveActive() {
		return forceMoveActive;
	}

	public void CollectKey(Key key) {
		if (!currentKeys.Contains(key)) {
			currentKeys.Add(key);
		}
	}

	public void UseKey(Key key) {
		currentKeys.Remove(key);
	}

	public bool HasKey() {
		return currentKeys.Count > 0;
	}

	public List<Key> GetCurrentKeys() {
		return currentKeys;
	}

	/// <summary>
	/// Keys are handed over only while the player stands on the ground under his own control.
	/// </summary>
	public bool IsOnGroundAndReadyForKeyDeliver() {
		return IsOnGround() && !isDead && !logicPaused;
	}

	public void GrantAbility(PowerUp.PowerType power) {
		abilities.Add(power);
	}
}
