/*
 * Mirrors this component's enabled state onto obj, or onto its own GameObject when obj is unset.
 */
using UnityEngine;

public class Disabler : MonoBehaviour {
	public GameObject obj;

	public void OnEnable() {
		if (obj) {
			obj.SetActive(true);
		} else {
			gameObject.SetActive(true);
		}

	}

	public void OnDisable() {
		if (obj) {
			obj.SetActive(false);
		} else {
			gameObject.SetActive(false);
		}
	}

}
