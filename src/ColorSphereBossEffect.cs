/*
 * Drives a boss gate effect that starts when a color sphere opens. At start, each gate in
 * gatesToScale is shrunk to 0.01 and hidden. Opening plays every gate's animation and shows it,
 * then each beat raises gateIndex so Update grows one more gate toward a fixed size. Once more
 * than one gate is growing and none of them is still animating, control goes back to the player
 * and the gates, the replaced levels and this object are all deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorSphereBossEffect : MonoBehaviour 
{
	const float nextGateTime = 0.36f;
	
	/// <summary>
	/// Kept in the same order as gatesToScale, so index i in these lists belongs to gate i.
	/// </summary>
	private List<Renderer[]> gateRenderers = new List<Renderer[]>();
	private List<float> currentScale = new List<float>();
	
	public BossGate bossGate;
	public ColorSphere colorSphere;
	
	public List<Transform> gatesToScale;
	
	float scaleGateTimer = 0.62f;
	/// <summary>
	/// -1 means no gate is growing yet; the first beat after opening makes it 0.
	/// </summary>
	int gateIndex = -1;
	
	bool isStarted = false;
	
	void Start()
	{
		colorSphere.colorSphereOpened += ColorSphereOpened;
		
		GetComponent<BeatListener>().onBeat += OnBeat;
		
		for(int i = 0; i < gatesToScale.Count; i++)
		{
			Transform gate = gatesToScale[i];
			
			currentScale.Add(0.01f);
				
			gate.localScale = new Vector3(0.01f, 0.01f, 0.01f);
			
			Renderer[] renderers = 	gate.GetComponentsInChildren<Renderer>();
			
			
			gateRenderers.Add(renderers);
			
			
			
			for(int j = 0; j < renderers.Length; j++)
			{
				Renderer r = renderers[j];
				r.enabled = false;
			}
		}
	}
	
	void ColorSphereOpened()
	{
		isStarted = true;
		
		for(int i = 0; i < gatesToScale.Count; i++)
		{
			Transform gate = gatesToScale[i];
			
			Animation anim = gate.GetComponent<Animation>();
			
			anim[anim.clip.name].speed = colorSphere.animationSpeed;
			// Every gate animation starts 0.45 seconds in, at the sphere's animation speed.
			anim[anim.clip.name].time = 0.45f;
			anim.Play();
			
			for(int j = 0; j < gateRenderers[i].Length; j++)
			{
				Renderer r = gateRenderers[i][j];
				r.enabled = true;
			}
		}
	}
	
	void OnBeat()
	{
		if(isStarted)
		{
			gateIndex ++;
			
			// Capped at the last index so Update never reads past the gate lists.
			if(gateIndex > gatesToScale.Count - 1)
			{
				gateIndex = gatesToScale.Count - 1;
			}
			
		}
	}
 
	void UpdateGateTiming()
	{
		if(isStarted)
		{
			scaleGateTimer -= Time.deltaTime;	
			// The first expiry comes 0.62 seconds after opening, and later ones every 0.36
			// seconds.
			if(scaleGateTimer <= 0.0f)
			{	
				// Only when exactly one gate is growing are all gates set to 1.4 and the player
				// turned white.
				if(gateIndex == 0)
				{
					for(int i = 0; i < gatesToScale.Count; i++)
					{
						Transform gate = gatesToScale[i];
							
						currentScale.Add(0.01f);
							
						gate.localScale = new Vector3(1.4f, 1.4f, 1.4f);
					}
					
					Color newColor = Color.white;
					
					MyCharacterController playerController = Globals.player.GetComponent<MyCharacterController>();
					playerController.visualPlayer.SetColor(newColor, 1.0f);
				}
				
				scaleGateTimer = nextGateTime;
			}
		}
	}
	
	bool controlReleased;
	
	float finishTimer;

	// Update is called once per frame
	void Update () 
	{
		UpdateGateTiming();
		
		bool doControl = false;
		
		// Control can only be released once at least two gates have started growing.
		if(gateIndex > 0)
		{
			doControl = true;	
		}

		for(int i = 0; i <= gateIndex; i++)
		{
			// Scale grows by 19 per second and is capped at 18, so a gate grows from 0.01 to full
			// size in about 0.95 seconds.
			currentScale[i] += Time.deltaTime * (15.0f + 4.0f);
			
			currentScale[i] = Mathf.Min(15.0f + 3.0f, currentScale[i]);
			
			Transform gate = gatesToScale[i];
			
			gate.localScale = new Vector3(currentScale[i], currentScale[i], currentScale[i]);
			
			// Any gate that is still animating holds back the release.
			if(gatesToScale[i].GetComponent<Animation>().isPlaying)
				doControl = false;
		}
		
		if(doControl && !controlReleased)
		{
			MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
			player.StopForceMoveTo();
		
			Vector3 newGatePos = colorSphere.GateAnmation.transform.position;
			newGatePos.z = -8;
			colorSphere.GateAnmation.transform.position = newGatePos;
			
			colorSphere.GateRendererUp.material.SetFloat("_PlayerRadius", 0.0f);
			colorSphere.GateRendererDown.material.SetFloat("_PlayerRadius", 0.0f);

            for (int i = 0; i < gatesToScale.Count; i++)
            {
                Transform gate = gatesToScale[i];
                gate.gameObject.SetActive(false);
            }

            for (int i = 0; i < bossGate.levelsToReplace.Count; i++)
            {
                GameObject levelToHide = bossGate.levelsToReplace[i];
                levelToHide.SetActive(false);
            }
 
            gameObject.SetActive(false);
			// Set last, so the release runs only once even if Update is called again.
			controlReleased = true;
		}
	}
}
