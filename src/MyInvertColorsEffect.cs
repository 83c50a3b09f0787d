/*
 * Full-screen effect that eases an invert amount toward 1 while mirror mode is on and toward 0
 * otherwise. It also scales the image colour by 1 minus the quit fade.
 */
using UnityEngine;

public class MyInvertColorsEffect : ImageEffectBase {
	public float isActive;

	/// <summary>
	/// Starting at the target value avoids a visible transition when the scene loads.
	/// </summary>
	void Awake(){
		if(MirrorModeManager.mirrorModeActive){
			isActive = 1;
		}else{
			isActive = 0;
		}
	}

	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_IsActive", isActive);
		material.SetFloat("_ColorScale", 1-FadeAndQuit.fadeValue);
		Graphics.Blit (source, destination, material);
	}

	void Update(){
		if(MirrorModeManager.mirrorModeActive){
			// t = deltaTime*6 moves about 10% of the remaining gap per frame at 60 fps.
			isActive = Mathf.Lerp(isActive, 1, Time.deltaTime*6);
		}else{
			isActive = Mathf.Lerp(isActive, 0, Time.deltaTime*6);
		}
	}

}
