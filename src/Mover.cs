using UnityEngine;

/// <summary>
/// A moving platform that shuttles between target1 and target2. A move starts on a beat, on a
/// SwitchBlock hit, or, with touchMover, when the player stands on it. Through IGroundVelocity it
/// reports a velocity toward the current target, zeroed on arrival. An interpolated logic position,
/// advanced each physics step, places an optional graphic between steps. The instance flagged
/// InstanceIsTheMaterialUpdater also tints shared materials, blending toward a contrast colour
/// while it moves. A terminate beat stops OnBeat-driven moves, and a beat reset returns the
/// platform to target1.
/// </summary>
public class Mover : MonoBehaviour, IGroundVelocity {

	public GameObject objectToMove;
	public Renderer objectToMoveGfx;
	public GameObject gfxHorizontal;
	public GameObject gfxVertical;
	public GameObject target1;
	public GameObject target2;
	public float moveSpeed = 3;
	private int currentTargetId = 1;
	private Vector3 moveStartPos;
	private float timeToReachTarget;
	private float timer;
	private Color readyColor;
	private bool terminated;
	public AudioSync MoveActiveAudio;
	public GameObject objectInterpolateGfx;
	public SwitchBlock switchBlock;
	public bool touchMover = false;
	public BeatListener terminateBeat;
	public bool InstanceIsTheMaterialUpdater=false;
	private enum MyState {
		idle,
		moveUp,
		moveDown
	}
	private MyState myState;
	private GameObject gfx;
	private float moveDelay;
	private Material objectToMoveGfxMaterialInstance;
	private Material objectToMoveSharedMaterial;
	private const float moveDelayConst = 0.04f;
	private VisualPlayer visualPlayer;
	private Vector3 velocity;
	private float targetColorBlend;
	private float colorBlend;
	
	/// <summary>
	/// Current is set on each move step and stepped in FixedUpdate; UpdateMoveGFX reads
	/// GetInterpolated for the graphic.
	/// </summary>
	private Interpolated<Vector3> logicPos = new Interpolated<Vector3>(Vector3.Lerp);

	void Start () {
		
		Globals.beatMaster.onBeatReset += Reset;
		
		visualPlayer = Globals.player.GetComponentInChildren<VisualPlayer>();
		
		BeatListener b = GetComponent<BeatListener>();
		if(b) {
			b.onBeat += OnBeat;
		}
		
		terminateBeat.onBeat += OnTerminateBeat;
		
		if(switchBlock) {
			switchBlock.switchHit += OnBeat;
		}
		
		transform.position = target1.transform.position;

		if(objectToMove == null)
			objectToMove = gameObject;

		logicPos.Current = objectToMove.transform.position;

		// Chooses gfxHorizontal when the parent's up axis is nearly perpendicular to world right
		// (|dot| ≤ 0.1; an unrotated parent gives 0), otherwise gfxVertical. Later code compares
		// gfx against gfxHorizontal to apply the start delay.
		if(Mathf.Abs(Vector3.Dot(transform.parent.up, Vector3.right)) <= 0.1f) {
			gfx = gfxHorizontal;
		}
		else {
			gfx = gfxVertical;
		}
		
		if(gfx) {
			foreach(Renderer r in gfx.GetComponentsInChildren<Renderer>()) {
				r.enabled = true;
			}
		}
		
		// Update writes to this shared material, so the tint reaches every renderer using it; that
		// is why only the flagged instance drives it.
		objectToMoveSharedMaterial = objectToMoveGfx.renderer.sharedMaterial;
	}
	
	void Reset() {
		timer = 0;
		objectToMove.transform.position = target1.transform.position;
		myState = MyState.idle;
		currentTargetId = 1;
		timeToReachTarget = 0;
		
		if(MoveActiveAudio) {
			MoveActiveAudio.Stop();
		}
	}
	
	void OnBeat() {
		
		// Termination blocks only this path (beats and switch hits); touch-driven moves in
		// UpdateTouchState still run.
		if(terminated)
			return;
	
		if(currentTargetId == 1) {
			MoveTo2();
		}
		else {
			MoveTo1();
		}
		
		if(MoveActiveAudio) {
			MoveActiveAudio.Stop();
			MoveActiveAudio.Play();
		}
	}
	
	void OnTerminateBeat() {
		terminated = true;
	}


	
	
	void Update () {
		
		if(InstanceIsTheMaterialUpdater) {
			if(myState == MyState.idle) {
				targetColorBlend = 0;
			}
			else {
				targetColorBlend = 1;
			}
			if(Mathf.Abs(targetColorBlend-colorBlend) > 0)
				colorBlend = Mathf.Clamp(colorBlend + Mathf.Sign(targetColorBlend-colorBlend)*Time.deltaTime*5, 0, 1);
			
			Color playerColor = Color.white;
			// Picks black against a light player and white against a dark one, judged by the red
			// channel.
			if(visualPlayer.GetColor().r > 0.5f)
				playerColor = Color.black;
				
			Color objColor;
			if(!touchMover)
				objColor = Color.Lerp(Globals.colorChangeSystem.GetCurrentBlockColor(), playerColor, colorBlend);
			else
				objColor = Color.Lerp(Color.white, Color.black, colorBlend);
			objectToMoveSharedMaterial.SetColor("_Color", objColor);
			
			Color gfxColor = Globals.colorChangeSystem.GetCurrentBlockColor();
			Color oppGfxColor = objColor;
			// The glow blends toward the RGB inverse of the platform colour while moving; alpha is
			// kept.
			oppGfxColor.r = 1 - oppGfxColor.r;
			oppGfxColor.g = 1 - oppGfxColor.g;
			oppGfxColor.b = 1 - oppGfxColor.b;
			
			Color glowGfxColor = Color.Lerp(gfxColor, oppGfxColor, colorBlend);
			// Glow alpha is scaled to 0.1 when idle, rising to 0.11 at full blend.
			glowGfxColor.a *= Mathf.Lerp(0.1f, 0.11f, colorBlend);
			gfxHorizontal.transform.GetChild(0).renderer.sharedMaterial.color = glowGfxColor;
			gfxVertical.transform.GetChild(0).renderer.sharedMaterial.color =  glowGfxColor;
		}
		
		
		if(objectInterpolateGfx)
			UpdateMoveGFX();
			
		if(objectToMove.rigidbody == null)
			UpdateMove();
	}
	
	private void MoveTo2() {
		MoveToTarget(target2);
		currentTargetId = 2;
		myState = MyState.moveUp;
		velocity = (target2.transform.position - transform.position).normalized * moveSpeed;
		
		// Horizontal tracks wait moveDelayConst (0.04 s) before UpdateMove starts advancing.
		if(gfx == gfxHorizontal)
			moveDelay = moveDelayConst;
	}
	
	private void MoveTo1() {
		MoveToTarget(target1);
		currentTargetId = 1;
		myState = MyState.moveDown;
		velocity = (target1.transform.position - transform.position).normalized * moveSpeed;
		
		if(gfx == gfxHorizontal)
			moveDelay = moveDelayConst;
	}
	
	private void MoveToTarget(GameObject t) {
		moveStartPos = objectToMove.transform.position;
		Vector3 diff = objectToMove.transform.position - t.transform.position;
		timeToReachTarget = diff.magnitude / moveSpeed;
		
		timer = 0;
	}
	
	public Vector3 GetGroundVelocity() {
		return velocity;
	}
	
	private void UpdateMoveGFX() {
		
			
			objectInterpolateGfx.transform.position = logicPos.GetInterpolated();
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

		// A touch mover's leg only advances while the player is on it, or after touchTimer has run
		// out. Stepping off mid-leg pauses the platform for about 0.5 s, after which
		// UpdateTouchState sends it back.
		if(touchMover) {
			if(playerIsTouching || touchTimer <= 0) {
				timer += Globals.beatMaster.deltaTime;
			}
		}
		else
			timer += Globals.beatMaster.deltaTime;

		Vector3 oldPos = objectToMove.transform.position;
		Vector3 newPos = Vector3.Lerp(moveStartPos, targetPos, Mathf.Min(1, timer/timeToReachTarget));
		if(objectToMove.rigidbody) {
			objectToMove.rigidbody.MovePosition(newPos);
		}
		else {
			objectToMove.transform.position = newPos;
		}
		// Direction is measured from this object's transform toward the target, scaled to
		// moveSpeed.
		velocity = (targetPos - transform.position).normalized * moveSpeed;
		
		// The logic position is the pre-move position plus velocity over 0.02 s.
		logicPos.Current = oldPos + velocity*0.02f;
		 	
		// On horizontal tracks the reported ground velocity drops to zero 0.04 s before arrival;
		// for a 2 s leg, that is from 1.96 s.
		if(gfx == gfxHorizontal && timer >= timeToReachTarget - moveDelayConst) {
			velocity = Vector3.zero;
		}
		if(timer >= timeToReachTarget) {
			myState = MyState.idle;
			velocity = Vector3.zero;
		}
	}

	bool playerIsTouching;
	float touchTimer;

	/// <summary>
	/// Counts as touching only when the player is above this object and the contact collider is a
	/// direct child of the player object. The flag is cleared at the end of every FixedUpdate, so
	/// it reflects only contacts reported since the last physics step.
	/// </summary>
	void OnCollisionStay(Collision coll) {
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
		if(player.transform.position.y > transform.position.y && coll.collider.transform.parent && coll.collider.transform.parent.gameObject == Globals.player) {
			
			playerIsTouching = true;
		}
	}

	/// <summary>
	/// While touched, touchTimer stays at 1; afterwards it falls at 2 per second, giving a 0.5 s
	/// grace period. Because currentTargetId changes as soon as a move starts, each condition fires
	/// once per direction.
	/// </summary>
	void UpdateTouchState() {
		if(playerIsTouching) 
			touchTimer = 1;
		else
			touchTimer -= Time.deltaTime*2;


		if(playerIsTouching && currentTargetId == 1) {
			MoveTo2();
		}
		else if(!playerIsTouching && currentTargetId == 2 && touchTimer <= 0) {
				MoveTo1();
			
		}
	}

	void FixedUpdate() {
		if(touchMover) {
			UpdateTouchState();
		}
		
		
		Vector3 oldPos = objectToMove.transform.position;
		
		logicPos.FixedUpdate();

		

		if(objectToMove.rigidbody) {
			
			if(myState == MyState.moveUp || myState == MyState.moveDown) {
				UpdateMove();
			}
		}
		
		// Cleared after use; collision callbacks for this step set it again if contact continues.
		playerIsTouching = false;
	}
	
	void OnDrawGizmos() {
		Gizmos.DrawLine(target1.transform.position, target2.transform.position);
	}
}
