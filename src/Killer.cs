/*
 * Kills the player while a player collider is inside this trigger. Entries and exits are counted,
 * and the kill is checked on entry and again every FixedUpdate. SetKillerEnabled suppresses
 * killing without stopping the count, and the count can be cleared when the player respawns.
 */
using UnityEngine;

public class Killer : MonoBehaviour {
	/// <summary>
	/// Counts entries by colliders whose rigidbody has a MyCharacterController.
	/// </summary>
	int noOfPlayerProbesInside;
	bool isEnabled=true;
	public bool resetCountOnKill=false;

	// Use this for initialization
	void Start () {
		 Globals.player.GetComponent<MyCharacterController>().Respawned+=new MyCharacterController.PlayerKilledHandler(OnRespawned);
	}

	void OnRespawned() {
		if (resetCountOnKill) {
			// Clearing the count stops the next FixedUpdate from killing the respawned player
			// again.
			noOfPlayerProbesInside=0;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetKillerEnabled(bool b) {
		isEnabled=b;
	}

	void FixedUpdate() {
		UpdateKill();
	}

	void UpdateKill() {
		if (noOfPlayerProbesInside>0) {
			MyCharacterController player=Globals.player.GetComponent<MyCharacterController>();
			// While disabled the count is still kept, so re-enabling with the player inside kills
			// on the next FixedUpdate.
			if (isEnabled) {
				player.Kill();
			}
		}
	}

	void OnTriggerEnter(Collider collider) {
		if (collider.attachedRigidbody) {
			MyCharacterController player=collider.attachedRigidbody.GetComponent<MyCharacterController>();
			if (player) {
				noOfPlayerProbesInside++;
				UpdateKill();
			}
		}


	}

	void OnTriggerExit(Collider collider) {
		if (collider.attachedRigidbody) {
			MyCharacterController player=collider.attachedRigidbody.GetComponent<MyCharacterController>();
			if (player) {
				noOfPlayerProbesInside--;
				// Clamped so that exits left over after a reset cannot push the count below zero.
				if (noOfPlayerProbesInside<0) {
					noOfPlayerProbesInside=0;
				}
			}
		}
	}

}
