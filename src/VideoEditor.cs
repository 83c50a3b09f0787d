/*
 * Plays a list of Edits as a chain. The first beat activates edits[0], and each edit's own beat
 * notification advances the index and activates the next edit. Pressing T restarts the chain. A
 * colorSphere charging event makes the camera follow the player.
 */
using UnityEngine;
using System.Collections.Generic;
public class VideoEditor : MonoBehaviour {
	public ColorSphere colorSphereGrey;
	public ColorSphere colorSphere;
	public List<Edit> edits;
	int currentEditIndex;

	// Use this for initialization
	void Start () {
		GetComponent<BeatListener>().onBeat+=new BeatListener.OnBeat(OnStartBeat);
		colorSphere.colorSphereCharging+=new ColorSphere.ColorSphereEvent(OnColorSphereOpened);
		Globals.colorChangeSystem.AddActiveColorSphere(colorSphereGrey);
		Globals.colorChangeSystem.RemoveActiveColorSphere(colorSphereGrey);

		foreach(Edit edit in edits) {
			edit.onBeat+=new Edit.EditEvent(OnEdit);
		}
	}

	void OnColorSphereOpened() {
		Globals.Camera.GetComponent<CameraScript>().targetObject=Globals.player.gameObject;
	}

	void OnStartBeat() {
		// Only starts the chain while the index is still 0.
		if (currentEditIndex==0) {
			edits[0].MakeActiveEdit();
		}
	}

	void OnEdit(Edit edit) {
		// Only the current edit advances the chain. With three edits, the index goes 0→1→2→3, and
		// once it equals Count no further edits are activated.
		if (currentEditIndex<edits.Count && edits[currentEditIndex]==edit) {
			UpdateNextEdit();
		}
	}

	void UpdateNextEdit() {
		currentEditIndex++;

		if (currentEditIndex<edits.Count) {
			edits[currentEditIndex].MakeActiveEdit();
		}
	}

	// Update is called once per frame
	void Update () {
		// Restarts the chain from the first edit.
		if (Input.GetKeyDown(KeyCode.T)) {
			// Resetting the index lets OnEdit match edits[0] again.
			currentEditIndex=0;
			edits[0].MakeActiveEdit();
		}
	}
}
