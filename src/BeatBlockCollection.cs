/*
 * Passes three calls on to every BeatBlock under this object: a beat, and switching beat listening
 * on or off. Each call looks the blocks up again, so nothing is cached.
 */
using UnityEngine;

// Manages the collection of block beat thingys in our scene.
public class BeatBlockCollection : MonoBehaviour {
	
	public BeatBlockCollection() {
	}
		
	public void OnBeat() {		
		foreach (BeatBlock step in GetComponentsInChildren<BeatBlock>()) {
			step.OnBeat();
		}
	}
	
	public void ActivateCollection() {
		foreach (BeatBlock step in GetComponentsInChildren<BeatBlock>()) {
			step.ActivateBeatListening();	
		}
	}
	
	public void DeactivateCollection() {
		foreach (BeatBlock step in GetComponentsInChildren<BeatBlock>()) {
			step.DeactivateBeatListening();
		}
	}	
	
}
