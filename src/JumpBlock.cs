/*
 * A beat-driven jump pad. A BeatListener on the same object calls OnBeat, which steps a three-beat
 * cycle: beat 0 starts pressing the pad graphic down, beat 1 lets it spring back, and beat 2 calls
 * TurnOn. TurnOn launches the player if any character collider touches the block, and otherwise
 * plays the failure sound. Collision enter and exit keep that touch count. An optional
 * ScaleBeatBlock hides and parks the pad while it shrinks and restores it when it has grown; a
 * terminate beat stops the cycle, and a beat reset restarts it at beat 0.
 */
using UnityEngine;

public class JumpBlock : MonoBehaviour {
	
	public GameObject jumpSoundSuccessPrefab;
	public GameObject jumpSoundFailurePrefab;
	public GameObject padGfx;
	public AnimationCurve retractCurve;
	public Vector2 jumpDir = new Vector2(0,1);
	public float jumpVelocity = 20;
	
	/// <summary>
	/// Net number of colliders whose attached rigidbody carries a MyCharacterController and that
	/// are touching the block; TurnOn treats any value above zero as the player standing on the
	/// pad.
	/// </summary>
	private int playerCollidersInside;
	private Color beatColor;
	private float beatColorTimer;
	public BeatListener terminateBeatListener;
	private AudioSource jumpSoundSuccess;
	private AudioSource jumpSoundFailure;
	
	public SharedSoundEmitter sharedSoundEmitter;

	public ScaleBeatBlock enableWithScaleBlock;
	private Renderer[] renderersInChildren;

	void Awake() {
	}

	// Use this for initialization
	void Start () {
	
		renderersInChildren = GetComponentsInChildren<Renderer>();

		if(GetComponent<BeatListener>())
		 	GetComponent<BeatListener>().onBeat += OnBeat;
		if(sharedSoundEmitter)
			sharedSoundEmitter.transform.position = transform.position;
		
		if(terminateBeatListener)
			terminateBeatListener.onBeat += Terminate;

		if(enableWithScaleBlock != null) {
			enableWithScaleBlock.scaleUpFinished += OnScaleBlockUpFinished;
			enableWithScaleBlock.scaleDownStart += OnScaleDownStarted;
		}
		
		Globals.beatMaster.onBeatReset += OnReset;
		
		if(jumpSoundSuccessPrefab) {
			GameObject inst = Instantiate(jumpSoundSuccessPrefab) as GameObject;
			inst.transform.parent = transform;
			inst.transform.position = transform.position;
			
			jumpSoundSuccess = inst.audio;
		}
		
		if(jumpSoundFailurePrefab) {
			GameObject inst = Instantiate(jumpSoundFailurePrefab) as GameObject;
			inst.transform.parent = transform;
			inst.transform.position = transform.position;
			
			jumpSoundFailure = inst.audio;
		}



		// Home position that the ScaleBeatBlock callbacks restore and offset from.
		startPos = transform.position;
			
		beatColor = Color.white;
	}

	private void OnScaleBlockUpFinished() {
		for(int i=0;i<renderersInChildren.Length;i++) {
			Renderer r = renderersInChildren[i];
			r.enabled = true;
		}

		transform.position = startPos;
	}

	private void OnScaleDownStarted() {
		for(int i=0;i<renderersInChildren.Length;i++) {
			Renderer r = renderersInChildren[i];
			r.enabled = false;
		}

		// Hidden and moved 100 units below startPos until OnScaleBlockUpFinished puts it back.
		transform.position = startPos + Vector3.down * 100f;
	}

	private bool terminated = false;
	void Terminate() {
		terminated = true;
	}
	
	/// <summary>
	/// Distance is measured from the camera flattened to z = 0, and the sound plays only within
	/// maxDistance + 15 of it.
	/// </summary>
	private void PlaySound(AudioSource source) {
		Vector3 pos = Camera.mainCamera.transform.position;
		pos.z = 0;
		float dist = (pos - transform.position).magnitude;
		if(dist < source.maxDistance + 15)
			source.Play();
	}
	
	/// <summary>
	/// Returns the three-beat cycle to its first step and snaps the pad graphic back up at once.
	/// </summary>
	private void OnReset() {
		beatIndex = 0;
		translationTimer = 0;
		startGfxTranslation = false;
	}
	
	private bool startGfxTranslation;
	private float translationTimer;
	private int beatIndex;
	void OnBeat() {
		if(terminated)
			return;
		
		if(beatIndex == 0) {
			startGfxTranslation = true;
		}
		else if(beatIndex == 1) {
			startGfxTranslation = false;
		}
		else if(beatIndex == 2) {
			TurnOn();
		}
		
		
		beatIndex++;
		// Wraps the counter so the pattern repeats every three beats: 0, 1, 2, 0, and so on.
		if(beatIndex == 3)
			beatIndex = 0;
	}

	private Vector3 startPos;
	// Update is called once per frame
	void Update () {
		
		
		// The press-down is slow and the release is fast: rising at 0.75 per second, the timer
		// takes about 1.33 s to reach 1, and falling at 15 per second it drops from 1 to 0 in
		// about 0.07 s. Both ends are clamped to 0..1.
		if(startGfxTranslation) 
			translationTimer = Mathf.Min(1, translationTimer + Time.deltaTime*0.75f);
		else
			translationTimer = Mathf.Max(0, translationTimer - Time.deltaTime*15);
		
		float ret = retractCurve.Evaluate(translationTimer); 
			
		if(padGfx) {
			Vector3 scale = padGfx.transform.localScale;
			// The y scale is 1 - ret clamped to 0..1, and the graphic is shifted half of ret down
			// the block's up axis and pulled 1 unit toward the camera in z. For example, ret 0.3
			// gives scale.y 0.7 and a 0.15 downward offset.
			scale.y = Mathf.InverseLerp(0, 1, 1-ret);
			padGfx.transform.localScale = scale;
			padGfx.transform.position = transform.position - transform.up * ret*0.5f + new Vector3(0,0, -1);
		}
	}

	/// <summary>
	/// Starts from the player's current velocity. A jumpDir with vertical component magnitude ≥ 1
	/// zeroes vertical speed, so the launch height does not depend on a fall. A sideways jumpDir
	/// disables movement for 0.75 s, zeroes x and quarters y. For example, with jumpDir (0,1),
	/// jumpVelocity 20 and incoming velocity (4,-10), the result is (4,20).
	/// </summary>
	private void PerformJump() {

		Vector2 fixedVelocity = Globals.player.GetComponent<MyCharacterController>().GetVelocity();
	
		if(Mathf.Abs(jumpDir.y) >= 1) {
			fixedVelocity.y = 0;
		}
		else if(Mathf.Abs(jumpDir.x) >= 1) {
			Globals.player.GetComponent<MyCharacterController>().SetMoveDisable(0.75f);
			fixedVelocity.x = 0;
			fixedVelocity.y *= 0.25f;
		}
		
		Globals.player.GetComponent<MyCharacterController>().SetVelocity(fixedVelocity + jumpDir*jumpVelocity);
	}
	
	public void TurnOn() {
		// With the player on the pad the success sound plays and he jumps; without him the failure
		// sound plays.
		if(playerCollidersInside > 0) { // player is touching block
			if(jumpSoundSuccess)
				PlaySound(jumpSoundSuccess);
			
			PerformJump();
		}
		else {
			if(jumpSoundFailure)
				PlaySound(jumpSoundFailure);
		}
		
		beatColorTimer = 1;
	}

	void OnCollisionEnter(Collision coll) {
		if(coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>()) {
			playerCollidersInside++;
		}
	}
	
	void OnCollisionExit(Collision coll) {
		if(coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>()) {
			playerCollidersInside--;
		}
	}
}
