/*
 * Plays an end-of-level beam: StartEffects hides and freezes the player and shows the beam, then
 * each fixed step sizes and fades it with beamCurve.
 */
using UnityEngine;

public class EndOfLevelEffects : MonoBehaviour 
{
	public GameObject beamObject;
	public AnimationCurve beamCurve;
	MyCharacterController player;
	
	float timer;
	bool beamStarted;
	float beamTimer;
	
	float beamWidth = 0;
	
	bool effectsStarted = false;
	
	// Use this for initialization
	void Start () 
	{
		player = Globals.player.GetComponent<MyCharacterController>();
		// The beam's editor width is kept as the full width the curve scales.
		beamWidth = beamObject.transform.localScale.x;
		beamObject.renderer.enabled = false;
	}
	
	void StartEffects()
	{
		player.SetAlpha(0);
		player.PauseControl();
		
		effectsStarted = true;
		beamObject.renderer.enabled = true;
    }

	void FixedUpdate()
	{	
		if(effectsStarted)
		{
			beamTimer += Time.deltaTime;

			float beamScale = beamCurve.Evaluate(beamTimer);

			Vector3 currentScale = beamObject.transform.localScale;
			// A curve value of 0.5 gives half the original width and half opacity.
			currentScale.x = beamScale * beamWidth;
			beamObject.transform.localScale = currentScale;

			Color beamColor = Color.white;
			beamColor.a = beamScale;
			beamObject.renderer.material.color = beamColor;

			// When the curve reaches zero, the beam is deactivated and the effect stops.
			if(beamScale <= 0.0f)
			{
				beamObject.active = false;
				effectsStarted = false;
			}
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
