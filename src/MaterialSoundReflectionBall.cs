using UnityEngine;

/// <summary>
/// Holds a flag only; other components read playDefaultSound.
/// </summary>
public class MaterialSoundReflectionBall : MonoBehaviour {

	public bool playDefaultSound = true;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
