/*
 * Tints the screen through a renderer on the camera's first child. StartFlash sets a countdown,
 * and each frame fades from the flash color toward the base color, showing the renderer only while
 * the result has alpha above zero.
 */
using UnityEngine;

public class ScreenColor : MonoBehaviour 
{	
	public Texture whiteTexture;

	public Color baseScreenColor1;
	public Color baseScreenColor2;
	
	Color baseColor;

	ScreenFlash currentFlash;
	float flashTimer;
	
	public bool startAsActive = true;

	Renderer fadeRenderer;
	
	void Awake()
	{
		// Registered in Awake so ScreenFlash can find it from Start or later.
		Globals.screenColor = this;
	}

	void Start () 
	{
		baseColor = baseScreenColor1;
		fadeRenderer = Globals.Camera.transform.GetChild(0).renderer;
		
		fadeRenderer.enabled = false;
	}
	
	
	public void EnableBaseColor2()
	{
		baseColor = baseScreenColor2;
	}

	public void StartFlash(ScreenFlash flash)
	{
		currentFlash = flash;
		flashTimer= flash.flashTime;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(flashTimer > 0.0f)
		{
			flashTimer-= Time.deltaTime;
			
			Color flashColor = baseColor;
			
			float scalar = 0.0f;
			
			if(currentFlash)
			{
				flashColor = currentFlash.flashColor;
				// Scalar falls from 1 to 0 as the timer runs out; with no current flash it stays 0
				// and the base color is shown.
				scalar = Mathf.InverseLerp(0.0f, currentFlash.flashTime, flashTimer);	
			}
			
			Color endColor = Color.Lerp(baseColor, flashColor, scalar);
			fadeRenderer.material.color = endColor;
			
			// The renderer is toggled only when visibility changes, and hidden once the flash
			// ends.
			if(endColor.a <= 0.0f && fadeRenderer.enabled)
			{
				fadeRenderer.enabled = false;
			}
			else if(endColor.a > 0.0f && !fadeRenderer.enabled)
			{
				fadeRenderer.enabled = true;
			}
		}
		else
		{
			if(fadeRenderer.enabled)
			{
				fadeRenderer.enabled = false;
			}
		}
	}
}
