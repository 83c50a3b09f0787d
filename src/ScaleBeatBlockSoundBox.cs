using UnityEngine;
using System.Collections.Generic;

public class ScaleBeatBlockSoundBox : MonoBehaviour {
	/// <summary>
	/// While the player is inside this trigger, muteBeat mutes audioToMute and unmutes
	/// audioToUnmute, and unmuteBeat swaps them back. soundMuted ensures the restore only undoes a
	/// swap that really happened, and the player's death also restores it.
	/// </summary>
	public List<AudioSource> audioToMute;
	public List<AudioSource> audioToUnmute;
	public BeatListener muteBeat;
	public BeatListener unmuteBeat;
	private bool soundMuted;

	/// <summary>
	/// Counts player colliders, matched by the player's rigidbody, inside the trigger, so the
	/// player only counts as gone once every such collider has left.
	/// </summary>
	int playerProbesInside;

	// Use this for initialization
	void Start () {
		muteBeat.onBeat += OnMute;
		unmuteBeat.onBeat += OnUnmute;
		Globals.player.GetComponent<MyCharacterController>().Killed += OnKilled;
	}

	void OnKilled() {
		if(soundMuted) 
			OnUnmute();
	}

	void OnMute() {
		// Nothing is swapped if the player is outside or already dead.
		if(playerProbesInside > 0 && !Globals.player.GetComponent<MyCharacterController>().IsDead()) {
			for(int i=0;i<audioToMute.Count;i++) {
				AudioSource a = audioToMute[i];
				a.mute = true;
			}
			for(int i=0;i<audioToUnmute.Count;i++) {
				AudioSource a = audioToUnmute[i];
				a.mute = false;
			}
			soundMuted = true;
		}
	}

	void OnUnmute() {
		if(soundMuted) {
			for(int i=0;i<audioToMute.Count;i++) {
				AudioSource a = audioToMute[i];
				a.mute = false;
			}
			for(int i=0;i<audioToUnmute.Count;i++) {
				AudioSource a = audioToUnmute[i];
				a.mute = true;
			}
			soundMuted = false;
		}
	}

	void OnTriggerEnter(Collider coll) {
		if(coll.attachedRigidbody == Globals.player.rigidbody) 
			playerProbesInside++;
	}

	void OnTriggerExit(Collider coll) {
		if(coll.attachedRigidbody == Globals.player.rigidbody)
			playerProbesInside--;
	}

	void Update () {
	}
}
