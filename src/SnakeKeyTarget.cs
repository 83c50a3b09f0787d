/*
 * On each beat from its BeatListener, moves the free key to this object.
 */
using UnityEngine;

public class SnakeKeyTarget : MonoBehaviour {

	public Key key;

	// Use this for initialization
	void Start () {
		GetComponent<BeatListener>().onBeat += OnBeat;
	}
	
	void OnBeat() {

		if (!key.IsKeyCollected() && !key.IsKeyInUse()) {
			key.transform.position = transform.position;
		}
	}

	void Update () {
	
	}
}
