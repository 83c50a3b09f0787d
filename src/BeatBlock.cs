using UnityEngine;

//A colored block that appears, disappears, gets solid and transparent in sync with the beat
public class BeatBlock : MonoBehaviour 
{
	//Does the block start enabled?
	public bool startEnabled = true;
	
	//Score controlle the beat listening delegates (for tutorials)
	private bool activeBeatListening = true;
	
	//Wether the block shows up when the player dies, to reset
	public bool resetOnDeath = false;
	
	//Is the block solid and non-transparent?
	private bool isEnabled = true;	
	
	//Check for the player in range and KILL him IMMEDIATELY
	public bool collisionKillEnabled = true;
	
	//Distance for a player kill
	public float killDist = 0.85f;

	//Mask to highlight the edges of the block, improves visibility
	public GameObject outlinePrefab;
	
	public bool tempDontUseGlobalColor;
	
	
	
	//Blinking when the block goes solid
	const float enableBlinkTime = 0.2f;
	private float enableBlinkTimer = 0.0f; //Block blinks because of an event
	private Color blinkColor = Color.white;							

	private bool updateColors = true;

	/// <summary>
	/// Disallow color updates on this instance.
	/// </summary>
	public void DisableColorUpdates()
	{
		updateColors = false;
	}


	void Start()
	{
		//A hack for not using the tutorial beat listener all the time
		if(GetComponent<BeatListener>() != null)
		{
			// Blocks without a BeatListener never toggle on the beat and only change through the
			// public calls.
			GetComponent<BeatListener>().onBeat += OnBeat;
			GetComponent<BeatListener>().onReset += OnReset;
		}
		
		//Add the block outlining object, if one exists
		if (outlinePrefab)
		{
			GameObject outline = Instantiate(outlinePrefab) as GameObject;
			outline.transform.parent = transform;
			// The outline goes 2 units further along z so it draws behind the block.
			outline.transform.position = transform.position + new Vector3(0,0,2);
			outline.transform.localScale = new Vector3(1,1,1);
		}
		
		if (resetOnDeath)
		{
			// Never unsubscribed, so the player's Respawned event keeps this block alive.
			Globals.player.GetComponent<MyCharacterController>().Respawned += Killed;
		}
		
		if(startEnabled == false) {
			DisableBlock();
		}
	}
	
	//Reset the block state	
	void OnReset()
	{
		if (startEnabled == false)
		{
			DisableBlock();
		}
		else
		{
			EnableBlock(false);
		}
	}
	
	//Hide the block for the off color change
	void SetOffColor()
	{
		renderer.enabled = false;
	}
	
	//Show the block for the on color change
	void SetOnColor()
	{
		
		renderer.enabled = true;
	
	}
	
	//For resetting blocks that are on the level triggers or hide, upon player respawn
	void Killed()
	{
		// Restores the start state without the player kill test or the blink.
		if (startEnabled == false)
		{
			isEnabled = false;
			collider.isTrigger = true;
		
			enableBlinkTimer = 0.0f;
		
			SetOffColor();
		}
		else
		{
			isEnabled = true;
			collider.isTrigger = false;
		
			enableBlinkTimer = 0.0f;
		
			SetOnColor();
		}
	}
	
	void PlaySound(AudioSource source)
	{
		float distance = (Camera.mainCamera.transform.position - transform.position).magnitude;
		// Only blocks within 30 units of the main camera play the sound.
		if (distance < 30)
		{
			source.Play();	
		}
	}
	
	//Set a blink color for the beat, if you want a special color for a specific block
	public void SetBlinkColor(Color color)
	{
		blinkColor = color;
	}
	
	//Start listening for the beat, for arhtrythmic beats
	//!Used by level scripts, might be dangerous now since the beat blocks are sharing tne beat listener with their own hit receiver
	//no suport for several beat listeners in delegate, or several callback functions ( :/ )
	public void ActivateBeatListening()
	{
		activeBeatListening = true;
	}
	
	//Stop listening to the beat, for arhtrythmic beats
	//!Used by level scripts, might be dangerous now since the beat blocks are sharing tne beat listener with their own hit receiver
	//no suport for several beat listeners in delegate, or several callback functions ( :/ )
	public void DeactivateBeatListening()
	{
		activeBeatListening = false;
	}
	
	//Change state on the beat
	public void OnBeat()
	{
		// When listening is off, beats are ignored but OnReset still runs.
		if (activeBeatListening == false)
			return;
		
		if (isEnabled == true)
		{
			DisableBlock();
		}
		else
		{
			EnableBlock(true);
		}
	}
	
	//Check collision distance with player to see if he should die
	void TestForCollisionKill()
	{
		float posXDist = Mathf.Abs(transform.position.x - Globals.player.transform.position.x);
		float posYDist = Mathf.Abs(transform.position.y - Globals.player.transform.position.y);	
		
		//Use posLerp here to test Y axix with the jump position instead of just the startpos!
		if(posXDist < killDist && posYDist < killDist + 0.1f) {
			MyCharacterController character = Globals.player.GetComponent<MyCharacterController>();
			character.Kill();
		}
	}
	
	public void DoEnableBlock()
	{
		EnableBlock(true);
	}
	
	//Enable this block, and start blinking if we should blink on enable
	public void EnableBlock(bool doBlink)
	{
		// The kill test runs before the block turns solid, so a player inside it dies.
		if (collisionKillEnabled == true)
		{
			TestForCollisionKill();
		}
		
		isEnabled = true;
		
		collider.isTrigger = false;

		SetOnColor();
		
		if (doBlink)
		{
			// EnableBlock(false) from OnReset skips the blink.
			enableBlinkTimer = enableBlinkTime;
		}
	}
	
	//Disable this block, and start blinking because we're on
	public void DisableBlock()
	{
		isEnabled = false;
				
		collider.isTrigger = true;

		SetOffColor();
		
		// The blink timer is set here too, but Update only runs it while enabled.
		enableBlinkTimer = enableBlinkTime;		
	}	
	
	//Update the block blink colors if the block is enabled
	void Update()
	{	
		if (isEnabled && enableBlinkTimer > 0 && updateColors == true)
		{
			// The 0.2 s blink lasts 0.25 s because it counts down at 0.8x.
			enableBlinkTimer -= Time.deltaTime * 0.8f;

			// blinkAmount goes 0 to 1 as the timer nears 0, fading from blinkColor to the global
			// block colour.
			float blinkAmount = Mathf.InverseLerp(enableBlinkTime, 0, enableBlinkTimer);
			
			Color color = Color.Lerp(blinkColor, Globals.colorChangeSystem.GetCurrentBlockColor(), blinkAmount);

			// Writes the shared material, so every block using it takes this colour.
			renderer.sharedMaterial.SetColor("_Color", color);
			renderer.sharedMaterial.SetColor("_Color2", color);
		}
		
	}
}
