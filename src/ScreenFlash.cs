/*
 * Asks the registered ScreenColor, if there is one, to play this flash.
 */
using UnityEngine;

public class ScreenFlash : MonoBehaviour 
{
	public Color flashColor;
	public float flashTime;
	
	public void StartFlash()
	{
		if(Globals.screenColor)
		{
			Globals.screenColor.StartFlash(this);
		}
	}
}
