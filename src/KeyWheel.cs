/*
 * Turns a wheel in fifth-of-a-turn steps on rotate beats, and moves a key with it or back to its
 * start. Reveal and hide beats switch key following and turn the spheres' renderers and Killer
 * components on or off. Collecting the key hides the spheres, starts the key's own rotation and
 * mutes a loop through its AudioSync. Update eases the queued rotation in and, while the key is
 * neither collected nor in use, places the key.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyWheel : MonoBehaviour {

	public Key key;
	public Transform keyTarget;

	public BeatListener rotateBeat;
	public BeatListener revealKeyBeat;			// activates the collecatble and killers
	public BeatListener hideKeyBeat;
	public BeatListener disableBeat;
	public BeatListener muteKeyLoopBeat;
	public BeatListener initialStopKeyWheelAudio;
	public BeatListener startDelayedKeyWheelAudio;

	public AudioSource keyWheelAudio;

	public List<Transform> spheres;

	int index;

	public AudioSource keyLoopToMute;

	bool spheresEnabled = true;

	void Start () {
		rotateBeat.onBeat += OnRotate;
		revealKeyBeat.onBeat += OnRevealKey;
		hideKeyBeat.onBeat += OnHideKey;
		disableBeat.onBeat += OnDisableBeat;
		muteKeyLoopBeat.onBeat += OnMuteKeyLoop;
		key.keyCollectedEvent += OnKeyCollected;
		// The wheel audio is stopped on one beat and restarted from the beginning on another, so
		// it plays only from that later beat.
		initialStopKeyWheelAudio.onBeat += () => { keyWheelAudio.Stop(); };
		startDelayedKeyWheelAudio.onBeat += () => { keyWheelAudio.Stop(); keyWheelAudio.Play(); };

		// Captured once so that hiding the key always returns it to where it sat at Start.
		keyStartPos = key.transform.position;

		MyCharacterController player = (MyCharacterController) Globals.player.GetComponent("MyCharacterController");
		player.Respawned += new MyCharacterController.PlayerKilledHandler(OnRespawned);

		key.SetRotationActive(false);
	}

	bool muteKeyOnBeat;

	bool keyHasBeenCollectedAtLeastOnce;

	void OnRespawned() {

		// A respawn before the first collection changes nothing. After one, with no savepoint
		// reached and the key not in use, the loop is unmuted and key rotation stops.
		if (!keyHasBeenCollectedAtLeastOnce) { return; }

		if (key.GetLatestSavepointActivated() == null && !key.IsKeyInUse()) {
			AudioSync sync = (AudioSync) keyLoopToMute.GetComponent("AudioSync");
			sync.UnMute();
			muteKeyOnBeat = false;
			key.SetRotationActive(false);
		}
	}

	void OnMuteKeyLoop() {
		if (muteKeyOnBeat) {
			muteKeyOnBeat = false;
			AudioSync sync = (AudioSync) keyLoopToMute.GetComponent("AudioSync");
			sync.Mute();
		}
	}

	void OnKeyCollected() {
		// Reuses the hide logic so the spheres vanish and the key stops following keyTarget.
		OnHideKey();
		key.SetRotationActive(true);
		keyHasBeenCollectedAtLeastOnce = true;

		AudioSync sync = (AudioSync) keyLoopToMute.GetComponent("AudioSync");
		sync.Mute();
	}

	void OnDisableBeat() {
		gameObject.SetActive(false);
	}

	void OnRotate() {
		index ++;
		if (index >= 5) {
			index = 0;
		}

		// Each beat queues 0.2 of a turn (72°), which UpdateRotate spends over the next frames.
		rotAdd += 0.2f;
	}

	void OnRevealKey() {
		keyFollowActive = true;

		// Spheres only reappear while the key is still free.
		if (!key.IsKeyCollected() && !key.IsKeyInUse()) {

			for (int i = 0; i < spheres.Count; i++) {
				Transform target = spheres[i];
				target.renderer.enabled = true;

				if (target.GetComponent<Killer>() != null) {
					target.GetComponent<Killer>().SetKillerEnabled(true);
				}
			}
		}
	}

	void OnHideKey() {
		keyFollowActive = false;

		for (int i = 0; i < spheres.Count; i++) {
			Transform target = spheres[i];
			target.renderer.enabled = false;

			if (target.GetComponent<Killer>() != null) {
				target.GetComponent<Killer>().SetKillerEnabled(false);
			}
		}
	}

	bool keyFollowActive;

	float currentFrac;
	float rotAdd;

	void UpdateRotate() {
		float speed = Time.deltaTime * 2.0f;
		// Capping the step at the queued amount makes each beat add exactly 0.2. At 60 fps a step
		// is about 0.033, so one beat's turn takes about six frames.
		if (speed > rotAdd) {
			speed = rotAdd;
		}
		
		rotAdd -= speed;
		
		currentFrac += speed;
		
		Vector3 rotation = transform.localRotation.eulerAngles;
		// After five beats currentFrac is 1.0, which gives -360°, the same pose as the start.
		rotation.z = -currentFrac * 360.0f;
		transform.localRotation = Quaternion.Euler(rotation);
	}

	Vector3 keyStartPos;

	void UpdateKeyPos() {

		// Once the key is collected or in use, this leaves its position alone.
		if (!key.IsKeyCollected() && !key.IsKeyInUse()) {
			if (keyFollowActive) {
				key.transform.position = keyTarget.transform.position;
			} else {
				key.transform.position = keyStartPos;
			}
		}
	}

	void Update () {
		UpdateRotate();
		UpdateKeyPos();
	}
}
