using UnityEngine;

/// a utility class for manually testing audio->video sync 
public class SoundSyncTest : MonoBehaviour {
	/// the time from which to bulld a delay for staring audio
	public float timeloop;
	/// the timer
	private float timer;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void FixedUpdate ()
	{
		// Accumulates in FixedUpdate, so deltaTime here is the fixed step and the period follows
		// physics time.
		timer += Time.deltaTime;
		if (timer > timeloop)
		{
			for (int i = 0; i < 100; i++)
			{
				this.transform.position = this.transform.position + Vector3.right*Mathf.Sin(Time.deltaTime);
			}
			
			this.audio.Play();
			// Subtracting rather than zeroing keeps any overshoot so the loop does not drift over
			// many periods.
			timer -= timeloop;	
		}
	}
}
