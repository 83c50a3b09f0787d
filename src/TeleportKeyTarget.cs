/*
 * On alternate beats, places the key at the next teleport position or at hidePos, cycling through
 * the positions. Respawns also hide the free key. The unmute and mute triggers set the static key
 * audio to 0.7 or 0 volume, but only after the beat layer has started and while the key is free.
 * Collecting the key reparents that audio onto it. FixedUpdate moves the audio back to its saved
 * parent and position whenever it is still on the key but the key is neither collected nor in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeleportKeyTarget : MonoBehaviour {

	public Key key;
	
	public GameObject staticKeyAudio;

	public Transform hidePos;

	public List<Transform> teleportPositions;

	public CollisionEvents triggerUnmute;
	public CollisionEvents triggerMute;

	BeatListener listener;

	public BeatListener beatLayerStarted;

	void Start () {
		listener = GetComponent<BeatListener>();
		listener.onBeat += OnBeat;

		beatLayerStarted.onBeat += OnBeatLayerStarted;

		MyCharacterController myChar = (MyCharacterController) Globals.player.GetComponent("MyCharacterController");
		myChar.Respawned += PlayerRespawned;

		triggerMute.onTriggerEnter += OnMuteTrigger;
		triggerUnmute.onTriggerEnter += OnUnmuteTrigger;

		key.keyCollectedEvent += KeyCollected;

		// Saved so FixedUpdate can restore the audio object after it was attached to the key.
		staticKeyAudioStartPos = staticKeyAudio.transform.position;
		staticKeyStartParent = staticKeyAudio.transform.parent;

	}

	bool started;

	void OnBeatLayerStarted() {
		started = true;
	}

	void OnUnmuteTrigger (Collider coll) {
		// Trigger entries before the beat layer starts are ignored.
		if (!started) { return; }

		if (coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() == Globals.player.GetComponent<MyCharacterController>() && !key.IsKeyCollected() && !key.IsKeyInUse()) {
			staticKeyAudio.audio.volume = 0.7f;
		} 
	}

	void OnMuteTrigger(Collider coll) {

		if (!started) { return; }

		if (coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() == Globals.player.GetComponent<MyCharacterController>() && !key.IsKeyCollected() && !key.IsKeyInUse()) {
			staticKeyAudio.audio.volume = 0.0f;
		}
	}

	void KeyCollected() {
		staticKeyAudio.transform.parent = key.transform;
		staticKeyAudio.transform.position = key.transform.position;
	}

	void PlayerRespawned() {
		if (key.IsKeyCollected() || key.IsKeyInUse()) { return; }

		key.transform.position = hidePos.position;
	}

	int posIndex;

	bool keyShown;

	Vector3 staticKeyAudioStartPos;
	Transform staticKeyStartParent;

	void OnBeat() {
		// Toggles even while the key is collected or in use, so the show/hide phase keeps
		// alternating.
		keyShown = !keyShown;

		if (key.IsKeyCollected() || key.IsKeyInUse()) { return; }

		if (keyShown) {
			key.transform.position = teleportPositions[posIndex].position;
			posIndex ++;
			// With 3 positions the key shows at 0, 1, 2, 0, and so on, hiding at hidePos between
			// each.
			if (posIndex >= teleportPositions.Count) {
				posIndex = 0;
			}

		} else {
			key.transform.position = hidePos.position;
		}
	}

	void FixedUpdate () {
		if (staticKeyAudio.transform.parent == key.transform && !key.IsKeyCollected() && !key.IsKeyInUse()) {
			staticKeyAudio.transform.parent = staticKeyStartParent;
			staticKeyAudio.transform.position = staticKeyAudioStartPos;
		}
	}
}
