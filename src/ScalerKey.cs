/*
 * Teleports a key along a list of blocks on teleport beats, bouncing between the ends. On warp
 * beats keyTarget dips up to 6 units and comes back. Collecting the key mutes two tracks, enables
 * a permanent killer and disables the old mute trigger. A later death, with no savepoint reached
 * and the key not in use, undoes that. Using the key stops both tracks. Collection also arms
 * muteKeyOnBeat, so the key loop mutes on the next mute beat, and a respawn without a savepoint
 * unmutes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScalerKey : MonoBehaviour {

	public Key key;
	public AudioSource keyLoopToMute;
	public Transform keyTarget;

	public List<Transform> blocks;

	const float upDistance = 7.0f;

	public BeatListener warpDownBeat;
	public BeatListener teleportBeat;
	public BeatListener muteKeyBeat;

	public AudioSource teleportTestSound;

	public AudioSync audioTrackToFadeOut;
	public AudioSource audioTrackToMute;

	public Transform permaKillerToEnable;
	public Transform oldMuteTriggerToDisable;

	void Start () {
		teleportBeat.onBeat += OnTeleport;
		warpDownBeat.onBeat += OnWarp;
		muteKeyBeat.onBeat += OnMuteKey;
		key.keyCollectedEvent += OnKeyCollected;
		key.keyUsedEvent += OnKeyUsed;

		MyCharacterController player = (MyCharacterController) Globals.player.GetComponent("MyCharacterController");
		player.Respawned += new MyCharacterController.PlayerKilledHandler(OnRespawned);
		player.Killed += new MyCharacterController.PlayerKilledHandler(OnKilled);

		// Serves as the dip's top position until the first teleport replaces it.
		currentUpPos = transform.position;

		permaKillerToEnable.gameObject.SetActive(false);
	}

	void OnRespawned() {

		if (key.GetLatestSavepointActivated() == null && !key.IsKeyInUse()) {
			AudioSync sync = (AudioSync) keyLoopToMute.GetComponent("AudioSync");
			sync.UnMute();
			muteKeyOnBeat = false;
		}
	}

	bool keyHasBeenCollected;

	void OnKilled() {

		// Deaths before the first collection leave audio and killers untouched.
		if (!keyHasBeenCollected) { return; }

		if (key.GetLatestSavepointActivated() == null && !key.IsKeyInUse()) {
			audioTrackToFadeOut.UnMute();
			audioTrackToMute.mute = false;

			permaKillerToEnable.gameObject.SetActive(false);
			oldMuteTriggerToDisable.gameObject.SetActive(true);
		}
	}

	void OnMuteKey() {
		if (muteKeyOnBeat) {
			AudioSync sync = (AudioSync) keyLoopToMute.GetComponent("AudioSync");
			sync.Mute();
			muteKeyOnBeat = false;
		}
	}

	void OnKeyUsed() {
		audioTrackToMute.Stop();
		audioTrackToFadeOut.audio.Stop();
	}

	void OnKeyCollected() {
		muteKeyOnBeat = true;

		keyHasBeenCollected = true;

		audioTrackToFadeOut.Mute();
		audioTrackToMute.mute = true;

		permaKillerToEnable.gameObject.SetActive(true);
		oldMuteTriggerToDisable.gameObject.SetActive(false);
	}
	
	int blockIndex;
	float blockSign = 1.0f;

	void OnTeleport() {

		if (key.IsKeyCollected() || key.IsKeyInUse()) { return; }

		teleportTestSound.Stop();
		teleportTestSound.Play();
		// Key, keyTarget and the dip's top point all go 7 units above the current block.
		key.transform.position = blocks[blockIndex].position + upDistance * Vector3.up;
		keyTarget.transform.position = blocks[blockIndex].position + upDistance * Vector3.up;
		currentUpPos = blocks[blockIndex].position + upDistance * Vector3.up;

		// Ping-pong walk: with 4 blocks the order is 0,1,2,3,2,1,0,1. Stepping past the end moves
		// back by 2 and flips blockSign, and the same happens at the start.
		if (blockSign > 0.0f) {
			blockIndex ++;
			if (blockIndex >= blocks.Count) {
				blockIndex -= 2;
				blockSign *= -1.0f;
			}
		} else {
			blockIndex --;
			if (blockIndex < 0) {
				blockIndex += 2;
				blockSign *= -1.0f;
			}
		}


	}

	float targetMove = 1.0f;
	void OnWarp () {
		targetMove = 1.0f;
	}

	float currentMove;

	void UpdateMove() {

		// targetMove of 1 drives currentMove up at 3.5 per second. Reaching 1 sets targetMove to
		// 0, so it returns at the same rate. A full dip therefore takes about 0.57 s.
		if (targetMove >= 1.0f) {
			currentMove = Mathf.MoveTowards (currentMove, 1.0f, Time.deltaTime * 3.5f);
			if (currentMove >= 1.0f) {
				targetMove = 0.0f;
			}
		} else {
			currentMove = Mathf.MoveTowards (currentMove, 0.0f, Time.deltaTime * 3.5f);
		}

		// currentMove 0..1 maps to 0..6 units below currentUpPos.
		keyTarget.transform.position = currentUpPos + Vector3.down * currentMove * 6.0f;
	}

	Vector3 currentUpPos;
	bool muteKeyOnBeat;

	void Update () {
		UpdateMove();
	}
}
