/*
 * On each beat from its own BeatListener, mutes the audio while the player is inside this trigger
 * and unmutes it while outside, so the change lands on a beat.
 */
using UnityEngine;

public class NearScalerKeyMuteTrigger : MonoBehaviour {

	public AudioSource audioToMute;

	void Start () {
		GetComponent<BeatListener>().onBeat += OnMuteBeat;
	}

	bool playerInside;

	void OnMuteBeat() {
		if (playerInside && !audioToMute.mute) {
			audioToMute.mute = true;
		} else if (!playerInside && audioToMute) {
			audioToMute.mute = false;
		}
	}

	void OnTriggerEnter(Collider coll) {
		// Only the collider whose attached rigidbody carries the player's controller counts. Other
		// bodies are ignored.
		if (coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() == Globals.player.GetComponent<MyCharacterController>()) {
			playerInside = true;
		}
	}

	void OnTriggerExit(Collider coll) {
		if (coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() == Globals.player.GetComponent<MyCharacterController>()) {
			playerInside = false;
		}
	}
}
