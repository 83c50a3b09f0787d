/*
 * Jump pad running a three-beat cycle. Beat one starts retracting the pad graphic and beat two
 * snaps it back. Beat three launches the player if they are touching the pad, with a success or
 * failure sound and a white flash either way. A launch forces the player upward each fixed step
 * until the ceiling is reached, where control resumes, gravity turns upward and the camera zone
 * blends in. Player death, or the warp ending at the ceiling, resets gravity to zero and blends
 * the camera out. A beat on the terminate listener stops further cycles.
 */
using UnityEngine;

public class CeilingWarpBlock : MonoBehaviour {

	public GameObject jumpSoundSuccessPrefab;
	public GameObject jumpSoundFailurePrefab;
	public GameObject padGfx;
	
	public AnimationCurve retractCurve;
	
	public Vector2 jumpDir = new Vector2(0, 1);
	public float jumpVelocity = 20f;
	public BeatListener terminateBeatListener;
	public CameraZone cameraZone;
	
	int playerCollidersInside = 0;
	Color startColor;
	Color beatColor;
	float beatColorTimer = 0;
	
	AudioSource jumpSoundSuccess;
	AudioSource jumpSoundFailure;
	
	bool terminated = false;

	bool startGfxTranslation = false;
	float translationTimer;
	
	/// <summary>
	/// Position in the three-beat cycle, wrapping from 3 back to 0.
	/// </summary>
	int beatIndex = 0;
	
	bool warpActive = false;
	bool ceilingTouched = false;
	float ceilingTouchedTimer = 0;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start() {
		
		if (GetComponent<BeatListener>()) {
			GetComponent<BeatListener>().onBeat += OnBeat;
		}
		
		Globals.player.GetComponent<MyCharacterController>().Killed += OnKilled;
	
		if (terminateBeatListener) {
			terminateBeatListener.onBeat += Terminate;	
		}
		
		if (jumpSoundSuccessPrefab) {	
			GameObject soundObj = Instantiate(jumpSoundSuccessPrefab) as GameObject;
			soundObj.transform.parent = transform;
			soundObj.transform.position = transform.position;
			jumpSoundSuccess = soundObj.audio;
		}
		if (jumpSoundFailurePrefab) {		
			GameObject soundObj = Instantiate(jumpSoundFailurePrefab) as GameObject;			
			soundObj.transform.parent = transform;
			soundObj.transform.position = transform.position;
			jumpSoundFailure = soundObj.audio;
		}

		startColor = renderer.material.color;		
		beatColor = Color.white;
	}
	
	void OnKilled() {
		warpActive = false;
		cameraZone.EnableBlendOut();
		Globals.player.GetComponent<MyCharacterController>().SetCustomGravity(Vector2.zero);		
	}
	
	void Terminate() {
		terminated = true;	
	}
	
	void PlaySound(AudioSource source) {
		// Distance is measured with the camera flattened onto z = 0, and the sound plays only
		// within the source's max distance plus 15.
		Vector3 camPos = Camera.mainCamera.transform.position;
		camPos.z = 0;		
		float dist = (camPos-transform.position).magnitude;
		
		if (dist < source.maxDistance+15) {
			source.Play();
		}
	}
	
	void OnBeat() {
		if (terminated) {
			return;	
		}
		
		if (beatIndex == 0) {
			startGfxTranslation = true;
		}
		else if (beatIndex == 1) { 
			startGfxTranslation = false;
		}
		else if (beatIndex == 2) {
			TurnOn();
		}
			
		beatIndex++;
		
		if (beatIndex == 3) {
			beatIndex = 0;	
		}
	}
	
	void Update() {
		if (startGfxTranslation) {
			// Retraction eases in over about 1.33 seconds but snaps back in under a tenth of a
			// second.
			translationTimer = Mathf.Min(1, translationTimer + Time.deltaTime*0.75f);
		}
		else {
			translationTimer = Mathf.Max(0, translationTimer - Time.deltaTime*15f);
		}
		
		float curveTranslation = retractCurve.Evaluate(translationTimer);
		
		if (padGfx) {
			Vector3 scale = padGfx.transform.localScale;
			// A curve value of 0 leaves the pad at full height and 1 flattens it to zero; the pad
			// also slides back half that amount along -up.
			scale.y = Mathf.InverseLerp(0, 1, 1-curveTranslation);
			padGfx.transform.localScale = scale;
			padGfx.transform.position = transform.position - transform.up*curveTranslation*0.5f + new Vector3(0, 0, -1);
		}		
		
		beatColorTimer -= Time.deltaTime;
		Color c = Color.Lerp(beatColor, Globals.colorChangeSystem.GetCurrentBlockColor(), 1-beatColorTimer);	
		
		// Color is written only while the flash lasts, so once the timer passes zero the material
		// keeps its last color.
		if (beatColorTimer > 0) {
			renderer.material.SetColor("_Color", c);
			renderer.material.SetColor("_Color2", c);
		}		
	}
	
	void PerformJump() {
		warpActive = true;
		ceilingTouched = false;
	}
	
	void FixedUpdate() {
		MyCharacterController controller = Globals.player.GetComponent<MyCharacterController>();
		
		if (warpActive) {
			// First ceiling contact hands control back and flips gravity upward.
			if (!ceilingTouched && controller.IsTouchingCeiling()) {
				ceilingTouched = true;
				controller.ResumeControl();
				controller.SetCustomGravity(Vector2.up);
				cameraZone.EnableBlendIn();
			}

			if (!ceilingTouched) {
				
				// Before contact the vertical speed is pinned at 12 each step, keeping the
				// horizontal speed.
				controller.SetVelocity(new Vector3(controller.GetVelocity().x, 12, 0));
				controller.visualPlayer.GetComponent<VisualShapes>().SetFlyRotationActive(true);
			}
			else {
				controller.SetVelocity(new Vector3(controller.GetVelocity().x, 5f, 0));
			}
			
			// Ceiling contact also ends the warp, resetting flight rotation, camera and gravity.
			if (Globals.player.GetComponent<MyCharacterController>().IsTouchingCeiling()) {
				warpActive = false;
				controller.visualPlayer.GetComponent<VisualShapes>().SetFlyRotationActive(false);
				cameraZone.EnableBlendOut();
				Globals.player.GetComponent<MyCharacterController>().SetCustomGravity(Vector2.zero);
			}
    	}
	}
	
	public void TurnOn() {
		if (playerCollidersInside > 0) {
			if (jumpSoundSuccess) {
				PlaySound(jumpSoundSuccess);
			}
			PerformJump();
		}
		else { 
			if (jumpSoundFailure) {
				PlaySound(jumpSoundFailure);	
			}
		}
		
		beatColorTimer = 1.0f;		
	}
	
	void OnCollisionEnter(Collision coll) {
		if (coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>()) {
			playerCollidersInside++;
		}
	}
	
	void OnCollisionExit(Collision coll) {
		if (coll.collider.attachedRigidbody && coll.collider.attachedRigidbody.GetComponent<MyCharacterController>()) {
			playerCollidersInside--;
		}
	}
}
