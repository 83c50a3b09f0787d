/*
 * Switch that flashes white on every beat and fires the PlayMaker event _SwitchHit on this object
 * if the player is touching it at that beat. After that, beats are ignored and the flash fades
 * toward the wall material's color instead of the start color.
 */
using UnityEngine;

public class BeatSwitchOLD : MonoBehaviour {

	int noOfPlayerColliders = 0;
	float beatCooldown = 0f;
	bool playerActivatedOnBeat = false;
	
	Color startColor;
	Color offColor;
	
	void Start() {
		startColor = renderer.material.color;
		offColor = ((Material)Resources.Load("Materials/Wall")).color;
	}

	void BeatSwitchActivated() {
		playerActivatedOnBeat = true;
		PlayMakerFSM beatSwitchFSM = this.gameObject.GetComponent<PlayMakerFSM>();
		
		if (beatSwitchFSM) {
			beatSwitchFSM.Fsm.Event("_SwitchHit");	
		}
	}

	public void OnBeat() {
		if (!playerActivatedOnBeat) {
			beatCooldown = 1.0f;
			if (noOfPlayerColliders > 0) {
				BeatSwitchActivated();
			}
		}
	}

	void SetColor(Color c) {
		renderer.material.color = c;	
	}

	void FixedUpdate() {
		// Cooldown drops at 2 per second, so a beat's flash fades out over half a second.
		beatCooldown = Mathf.Max(0, beatCooldown - Time.deltaTime*2);		
		
		if (!playerActivatedOnBeat) {
			SetColor(Color.Lerp(Color.white, startColor, 1-beatCooldown));
		}
		else {
			SetColor(Color.Lerp(Color.white, offColor, 1-beatCooldown));	
		}
	}
	
	void OnCollisionEnter(Collision coll) {
		if (coll.collider.transform.parent && coll.collider.transform.parent.gameObject == Globals.player) {
			noOfPlayerColliders++;
		}
	}
	
	void OnCollisionExit(Collision coll) {
		if (coll.collider.transform.parent && coll.collider.transform.parent.gameObject == Globals.player) {
			noOfPlayerColliders--;
		}
	}
	
}
