/*
 * Holding Quit fades screen and audio toward full, starting from at least 0.2; releasing fades
 * back. Both directions move at 2 per second. After staying fully faded for over 0.25 s the
 * application quits. fadeValue is static so the invert effect can dim the image with it.
 */
using UnityEngine;

public class FadeAndQuit : MonoBehaviour {
	public static float fadeValue;
	float quitTimer;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		float fadeTarget = 0;
		if(Input.GetButton("Quit")){
			fadeTarget = 1;
			fadeValue = Mathf.Max(0.2f, fadeValue);
		}
		float diff = fadeTarget - fadeValue;
		float adv = Time.deltaTime * 2;
		// The step is capped at the remaining distance to avoid overshoot, e.g. diff 0.01 with a
		// step of 0.033 moves only 0.01.
		if(adv > Mathf.Abs(diff)) adv = Mathf.Abs(diff);
		fadeValue += adv * Mathf.Sign(diff);
		fadeValue = Mathf.Clamp(fadeValue, 0, 1);

		if(!Cheat.audioMuted)
			AudioListener.volume = 1 - fadeValue;
		else
			AudioListener.volume = 0;

		if(fadeValue >= 1)
			quitTimer += Time.deltaTime;
		else
			quitTimer = 0;

		if(quitTimer>0.25f){
			Application.Quit();
			Debug.Log("QUIT");
		}



	}
}
