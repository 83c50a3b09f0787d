/*
 * Forwards trigger enter and exit events from one chosen kind of collider to every PlayMakerFSM on
 * this object, as the events _ProbeEnter and _ProbeExit.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class IsTriggeredByProbe : MonoBehaviour {
	public bool playerProbe;
	public bool playerBallProbe;
	public GameObject probe;

	PlayMakerFSM[] fmsComponents;
	// Use this for initialization
	void Start () {
		// Cached once, so FSM components added after Start do not receive events.
		fmsComponents = GetComponents<PlayMakerFSM>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void SendEvent(string s) {
		foreach (PlayMakerFSM fsm in fmsComponents) {
			fsm.Fsm.Event(s);
		}
	}

	/// <summary>
	/// The flags are tested in order: playerProbe wins over playerBallProbe, and with neither flag
	/// set the collider's own GameObject must be probe.
	/// </summary>
	bool IsCorrectProbe(Collider coll) {
		if (playerProbe) {
			if (coll.attachedRigidbody!=null) {
				if (coll.attachedRigidbody.GetComponent<MyCharacterController>()==Globals.player.GetComponent<MyCharacterController>()) {
					return true;
				}
			}
		} else if (playerBallProbe) {
			if (coll.attachedRigidbody!=null) {
				// The bullet component is looked up on the collider itself, and the collider also
				// needs an attached rigidbody.
				if (coll.GetComponent<PlayerReflectionBullet>()!=null) {
					return true;
				}
			} 
		} else {
			if (coll.gameObject==probe) {
				return true;
			}
		}
		return false;
	}

	void OnTriggerEnter(Collider coll) {
		if (IsCorrectProbe(coll)) {
			SendEvent("_ProbeEnter");
		}
	}

	void OnTriggerExit(Collider coll) {
		if (IsCorrectProbe(coll)) {
			SendEvent("_ProbeExit");
		}
	}
}
