using UnityEngine;

public abstract class Util : MonoBehaviour{

	public static Camera GetCamera(){
		return (Camera)FindObjectOfType(typeof(Camera));
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
