/*
 * Each beat toggles a float zone. Switching on plays a sound when the camera is near, flashes
 * white, and puts the player into float mode if they are touching the block. Switching off takes
 * the player out. Player contact is counted from collisions with bodies carrying
 * MyCharacterController.
 */
using UnityEngine;

public class FloatBlock : MonoBehaviour, IFloatPlayer {
	
	public GameObject startFloatSoundPrefab;	
	
	int playerCollidersInside = 0;
	Color startColor;
	Color beatColor;
	float beatColorTimer = 0;
	
	AudioSource startFloatSound;
	
	public float floatSpeed = 6.0f;
	
	bool isOn = false;
	
	// Use this for initialization
	void Start () {
		
		if (GetComponent<BeatListener>()) {
			GetComponent<BeatListener>().onBeat += OnBeat;
		}
		
		if (startFloatSoundPrefab) {
			GameObject soundObj = Instantiate(startFloatSoundPrefab) as GameObject;
			soundObj.transform.parent = transform;
			soundObj.transform.position = transform.position;
			startFloatSound = soundObj.audio;
		}
		
		startColor = renderer.material.color;		
		beatColor = Color.white;
	}
	
	public bool IsActive() {
		// Reports active regardless of the toggle.
		return true;
	}
	
	public float GetFloatSpeed() {
		return floatSpeed;
	}
	
	void PlaySound(AudioSource source) {
		float dist = (Camera.mainCamera.transform.position - transform.position).magnitude;
		
		if (dist < source.maxDistance+15) {
			source.Play();
		}
	}
	
	void OnBeat() {
		TurnOn();
	}
	
	void Update() {
		beatColorTimer -= Time.deltaTime;
		// Flash fades from white to the start color over one second; Lerp clamps, so the block
		// stays at the start color afterward.
		renderer.material.color = Color.Lerp(beatColor, startColor, 1-beatColorTimer);
	}
	
	void StartFloat() {
		Globals.player.GetComponent<MyCharacterController>().EnterFloatZone(this);
	}
	
	void StopFloat() {
		Globals.player.GetComponent<MyCharacterController>().ExitFloatZone(this);
	}
	
	public void TurnOn() {
		isOn = !isOn;
		
		if (isOn) {
			if (startFloatSound) {
				PlaySound(startFloatSound);
			}
			// Float begins only at the moment of switching on; touching the block later does not
			// start it here.
			if (playerCollidersInside > 0) {
				StartFloat();
			}
			beatColorTimer = 1.0f;
		}
		else {
			// Exit is sent on every switch-off, whether or not the player entered.
			StopFloat();
		}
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
