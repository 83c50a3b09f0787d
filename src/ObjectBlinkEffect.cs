/*
 * Flashes the renderer to blinkColor on each beat or Blink call, then fades it back to its
 * starting color over enableBlinkTime.
 */
using UnityEngine;

public class ObjectBlinkEffect : MonoBehaviour 
{
	Color startColor;
	
	float enableBlinkTimer;
	public float enableBlinkTime = 0.4f;
	
	public Color blinkColor = Color.white;
	
	// Use this for initialization
	void Start () 
	{
		startColor = renderer.material.color;

		BeatListener listener = GetComponent<BeatListener>();

		if(listener)
		{
			listener.onBeat+= OnBeat;
		}
	}
	
	void OnBeat()
	{
		Blink();
	}
	
	public void Blink()
	{
		enableBlinkTimer = enableBlinkTime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		enableBlinkTimer -= Time.deltaTime;
		
		// Example: with a time of 0.4 and a timer of 0.1, the scalar is 0.75; below zero it clamps
		// to 1 and stays at startColor.
		float scalar = Mathf.InverseLerp(enableBlinkTime, 0.0f, enableBlinkTimer);
		
		renderer.material.color = Color.Lerp(blinkColor, startColor, scalar);
	}
}
