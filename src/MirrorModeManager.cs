using UnityEngine;

public class MirrorModeManager : MonoBehaviour {
	
	/// <summary>
	/// This static state is shared across scenes and read by the colour inversion effect and the
	/// progress code.
	/// </summary>
	public static bool mirrorModeActive = false;

	public static bool respawnFromMirror;

	// Use this for initialization
	void Awake () {	
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
