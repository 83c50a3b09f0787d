using UnityEngine;

/// a utility class for manually testing audio->video sync 
public class TestBallSync : MonoBehaviour {
	/// one of the tennis balls to be compared against the other one
	public GameObject ball1;
	/// the other tennis ball
	public GameObject ball2;
	
	// Use this for initialization
	void Start () {
	}
	
	/// sample the positions of the tennis balls for calibrating purposes
	void FixedUpdate()
	{
			// Logged every physics step; a constant difference means both balls move in step.
			Debug.Log("distance " + (ball1.transform.position.x - ball2.transform.position.x));
	}
}
