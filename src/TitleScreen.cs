/*
 * Runs the title screen: beat-driven logo and background color effects until start is pressed,
 * then a scripted sequence that turns, flattens and slams the logo onto the player, killing them
 * so they respawn. Start hooks handlers onto several BeatListeners; each handler either toggles a
 * mode flag (calm, eight-bit, four-on-four, end loop, rapid logo) or applies a change, and the
 * flags gate one another. Update runs whichever state delegate is in myState, moving from
 * StartState through RotateState, ScaleState and SlamDownState to NoiseState. Setting
 * colorChangesTerminated stops nearly all beat effects. On a respawn from mirror mode the object
 * disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleScreen : Savepoint
{

	//The logo
	public GameObject logo;
	
	public AudioSource startSound;
	public AudioSyncLayer layer0Music;
	
	public AudioSyncLayer levelSelectionMusic;
	
	public AudioSource mirrorTrack;
	
	public List<AudioSync> soundsToMute;
	
	public GameObject invisibleFloor;
	
	public ColorSphere colorSphere;
	
	public BeatListener startedBeat;
	public BeatListener colorChangeBeat;
	public BeatListener logoColorChangeBeat;
	public BeatListener colorCalmBeat;
	public BeatListener eightBitBreak;
	public BeatListener eightBitColorChange;
	public BeatListener eightBitRapidColorChange;
	public BeatListener fourOnFourColorChangeBeat;
	public BeatListener fourOnFourBreak;
	public BeatListener endLoopBreak;
	public BeatListener rapidLogoChangeBreak;
	public BeatListener rapidLogoChangeBeat;
	
	public List<GameObject> colorSchemes;
	
	public GameObject greyColorScheme;
	
	public AnimationCurve rotateSmoothCurve;
	
	public AudioSyncLayer pressStartSoundLayer;
	public AudioSyncLayer killScreenSoundLayer;
	
	public Transform slamTarget;
	public GameObject background;
	public GameObject backgroundEightBit;
	
	public AnimationCurve breakFadeInCurve;
	
	private List<ColorChange[]> colorSchemeArrays = new List<ColorChange[]>();
	
	public List<Material> eightBitColors;
	
	delegate void MyState();
	
	MyCharacterController player;
	
	Vector3 logoStartScale;
	Vector3 startPos;
	
	MyState myState;
	
	Renderer[] logoRenderes;
	
	bool startPressed = false;
	int globalBeatCount = 0;
	
	bool calmBeatActive = false;
	float calmTimer = 0;
	
	bool eightBitBreakActive = false;
	bool endLoopBreakActive = false;
	
	int colorIndex = 0;
	float logoScale = 0;
	
	bool colorChangesTerminated = false;
	bool logoColorChangesTerminated = false;
	
	bool started = false;
	
	bool fourOnFourActive = false;
	
	int eightBitColorIndex = 0;
	
	bool rapidLogoChangeActive = false;
	
	bool characterSpawned = false;
	bool playerOnGround = false;

	float timer = 0f;
	float playerOnGroundTimer = 0f;
	float rotateTimer = 0.0f;
	float scaleTimer = 0.0f;
	
	float slamTimer = 0.0f;
	
	Vector3 startSlamPos;
	Vector3 startSlamScale;
	
	float noiseTimer = 0.0f;
	
	bool colorSphereReset = false;
	
	bool spawnScriptActive = true;
	
	/// <summary>
	/// Holds 128 spectrum bins; Unity's GetSpectrumData needs a power-of-two length from 64 to
	/// 8192.
	/// </summary>
	float[] sampleArray = new float[128];
	
	
		
	void Start ()
	{
		if (Globals.player == null) {
			return;
		}

		logoRenderes = logo.GetComponentsInChildren<Renderer>();		
		// This handler is added before the mirror check, so it stays attached even when Start
		// disables the object; its mirror branch then starts the level selection music.
		startedBeat.onBeat += OnStartedBeat;
				
		//Mute the track if we are respawning from mirror mode, otherwise play the start sound
		if (MirrorModeManager.respawnFromMirror == false)
		{
			mirrorTrack.mute = true;
			
			// If the end sound is still playing, the start sound is skipped; OnStartedBeat stops
			// the end sound later.
			if (TheEndSound.EndSoundPlaying() == false) {
				startSound.Play();
			}
			else {
				Globals.beatMaster.SetStartBeatTimer(3.0f);
			}
		}
		else
		{
			gameObject.SetActive(false);
			logo.SetActive(false);
			return;	//nothing else to do here
		}
		
		
		GetComponent<BeatListener>().onBeat += OnBeatListener;
		colorChangeBeat.onBeat += OnColorChange;
		logoColorChangeBeat.onBeat += OnLogoColorChange;
		colorCalmBeat.onBeat += OnCalmBeat;
		eightBitBreak.onBeat += OnEightBitBreak;
		eightBitColorChange.onBeat += OnEightBitColorChange;
		eightBitRapidColorChange.onBeat += OnEightBitRapidColorChange;
		endLoopBreak.onBeat += OnEndLoopBreak;
		fourOnFourBreak.onBeat += OnFourOnFourBreak;
		fourOnFourColorChangeBeat.onBeat += OnFourOnFourColorChange;
		rapidLogoChangeBreak.onBeat += OnRapidLogoChangeBreak;
		rapidLogoChangeBeat.onBeat += OnRapidLogoChangeBeat;
		
		Globals.beatMaster.onBeat += OnGlobalBeat;
		
		logoStartScale = logo.transform.localScale;
		startPos = logo.transform.position;
		
		backgroundEightBit.SetActive(false);
		
		player = Globals.player.GetComponent<MyCharacterController>();
		
		//Reset all all logo colors
		for (int i = 0; i < logoRenderes.Length; i++)
		{
			Renderer logoRendere = logoRenderes[i];
			logoRendere.material.color = Color.white;
		}
		
		// StartState is the first state; Update calls whatever delegate myState holds each frame.
		myState = StartState;
		
		// Entry i of colorSchemeArrays matches colorSchemes[i]; BGColorChange indexes one and
		// wraps by the count of the other.
		for (int i = 0; i < colorSchemes.Count; i++)
		{
			ColorChange[] colChange = colorSchemes[i].GetComponentsInChildren<ColorChange>();
			colorSchemeArrays.Add(colChange);
		}		
	}
	
	void OnStartedBeat()
	{
		if (MirrorModeManager.respawnFromMirror == true)
		{
			levelSelectionMusic.Play();
		}
		else
		{
			layer0Music.Play();
			startSound.Stop();
			
			TheEndSound.StopEndSound();
		}
	}
	
	void OnGlobalBeat(int index)
	{
		globalBeatCount++;
	}
	
	//Special cool BG and tile colors related to the calmbeat
	void OnCalmBeat()
	{
		if (colorChangesTerminated == true)
			return;
		
		// Each calm beat toggles: the first shows a black background and blacks out the logo, the
		// next hides the background and restores a white logo. UpdateBGFlicker only works while
		// this is active.
		if (calmBeatActive == false)
		{
			calmBeatActive = true;
			background.SetActive(true);
			background.renderer.material.color = Color.black;
			
			calmTimer = 0;
			
			//hide logo
			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.black;	
			}
		}
		else
		{
			calmBeatActive = false;
			background.SetActive(false);
			
			//show logo
			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.white;	
			}
			
		}
	}
	
		
	//Change to the 8 bit background
	void OnEightBitBreak()
	{
		if (colorChangesTerminated == true)
			return;
		
		if (eightBitBreakActive == false)
		{
			eightBitBreakActive = true;
			backgroundEightBit.SetActive(true);
			
			BGColorChange();
			
			//hide logo
			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.black;	
			}
		}
		else
		{
			eightBitBreakActive = false;
			backgroundEightBit.SetActive(false);		

			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.black;	
			}
		}
	}
	
	//Toggle extra break switch (the very last break)
	void OnEndLoopBreak()
	{
		if (colorChangesTerminated == true)
			return;
		
		endLoopBreakActive = !endLoopBreakActive;
	}
	
	//Start pressing button right after the beat has occured, to sync with the fading beat indicators
	void OnBeatListener()
	{
		// The press is only acted on here, inside the beat handler, so the sequence starts on a
		// beat; StartState merely records the press.
		if (startPressed == true && myState == StartState)
		{
			myState = RotateState;
			
			logoColorChangesTerminated = true;
			colorChangesTerminated = true;
			
			//Reset all logo colors
			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.white;
			}
			
			background.SetActive(false);
			backgroundEightBit.SetActive(false);
			
			pressStartSoundLayer.Play();
			
			for (int i = 0; i < soundsToMute.Count; i++)
			{
				AudioSync sync = soundsToMute[i];
				sync.Mute();
			}
			
			// Grey scheme entries are matched to the color sphere's entries by shared material
			// name, and each match takes the grey target material.
			foreach(ColorChange inChange in greyColorScheme.GetComponentsInChildren<ColorChange>())
			{
				List<ColorChange> changes = colorSphere.GetColorChanges();
					
				for (int i = 0; i < changes.Count; i++)
				{
					ColorChange change = changes[i];
					
					if (inChange.sharedMaterial.name == change.sharedMaterial.name)
					{
						change.targetColorMaterial = inChange.targetColorMaterial;
					}
				}
			}
		}
	}

	void BGColorChange()
	{
		if (colorChangesTerminated == true)
			return;

		// Every entry in the current scheme is compared with every sphere entry; matches by shared
		// material name take the scheme's target material.
		for (int i = 0; i < colorSchemeArrays[colorIndex].Length; i++)
		{
			ColorChange inChange = colorSchemeArrays[colorIndex][i];
			
			List<ColorChange> changes = colorSphere.GetColorChanges();
				
			for (int j = 0; j < changes.Count; j++)
			{
				ColorChange change = changes[j];
					
				if (inChange.sharedMaterial.name == change.sharedMaterial.name)
				{
					change.targetColorMaterial = inChange.targetColorMaterial;
				}
			}
		}
		
		// The scheme index cycles; with three schemes the calls use 0, 1, 2, 0 and so on.
		colorIndex++;
		if (colorIndex >= colorSchemes.Count)
		{
			colorIndex = 0;
		}		

	}
	
	void OnFourOnFourBreak()
	{
		if (colorChangesTerminated == true)
			return;
	
		fourOnFourActive = !fourOnFourActive;
	}
	
	//4 on 4 bg and tile colors, the extra fun beat ones :)
	void OnFourOnFourColorChange()
	{
		if (colorChangesTerminated == true)
			return;
		
		if (fourOnFourActive == false)
		{
			return;
		}
		
		BGColorChange();
	}
	
		
	
	void OnColorChange()
	{
		//Special beat listeners are turning old stuff off if we don't return here
		if (colorChangesTerminated == true || endLoopBreakActive == true || eightBitBreakActive == true
			|| fourOnFourActive == true)
			return;
		
		// The first beat that gets past the checks hides the background, blacks the logo and sets
		// started, which lets StartState accept input.
		if (started == false)
		{
			background.SetActive(false);
			
			started = true;
			
			//hide logo
			for (int i = 0; i < logoRenderes.Length; i++)
			{
				Renderer logoRendere = logoRenderes[i];
				logoRendere.material.color = Color.black;	
			}
			
		}
		
		// The started setup still runs during a calm beat, but no color change happens.
		if (calmBeatActive == true)
			return;
			
		colorSphere.SetCurrentRadius(100000);
		
		BGColorChange();

	}
	
	
	void OnEightBitColorChange()
	{
		if (colorChangesTerminated == true)
			return;
		
		if (eightBitBreakActive==false)
		{
			return;
		}		
		
		BGColorChange();
	}
	
	void OnEightBitRapidColorChange()
	{
		if (colorChangesTerminated == true)
			return;
		
		//arrhythmic etc.
		for (int i = 0; i < logoRenderes.Length; i++)
		{
			Renderer logoRendere = logoRenderes[i];
			
			// A red channel under 0.1 counts as black, so the logo flips white to black and black
			// to white; while a calm beat is active it is always set black.
			if (logoRendere.material.color.r < 0.1f && calmBeatActive==false)
			{
				logoRendere.material.color = Color.white;
			}
			else
			{
				logoRendere.material.color = Color.black;
			}
		}
	}
	
	void OnRapidLogoChangeBreak()
	{
		if (colorChangesTerminated == true)
			return;
		
		rapidLogoChangeActive = !rapidLogoChangeActive;
	}
	
	//Rapid logo color changes for the extra beat groove
	void OnRapidLogoChangeBeat()
	{
		if (colorChangesTerminated == true || rapidLogoChangeActive == false)
			return;
		
		//arrhythmic etc.
		for (int i = 0; i < logoRenderes.Length; i++)
		{
			Renderer logoRendere = logoRenderes[i];
			
			if (logoRendere.material.color.r < 0.1f && calmBeatActive==false)
			{
				logoRendere.material.color = Color.white;
			}
			else
			{
				logoRendere.material.color = Color.black;
			}
		}
	}
	
	//Change logo main color to give it a pulsating beat
	void OnLogoColorChange()
	{
		if (logoColorChangesTerminated == true || endLoopBreakActive == true
			|| eightBitBreakActive == true || rapidLogoChangeActive == true)
			return;
		
		//Wait with the logo change until the beat have been identified
		if(timer < 1.5f) {
			return;
		}
		
		logoScale = 1;
		
		//arrhythmic etc.
		for (int i = 0; i < logoRenderes.Length; i++)
		{
			Renderer logoRendere = logoRenderes[i];
			
			if (logoRendere.material.color.r < 0.1f && calmBeatActive==false)
			{
				logoRendere.material.color = Color.white;
			}
			else
			{
				logoRendere.material.color = Color.black;
			}
		}
	}
	
	void UpdateLogoScale()
	{		
		logoScale -= Time.deltaTime*10;
	}
	
	///
	//Overall game states
	///
	
	//Wait for the player to press the start button
	void StartState()
	{
		if (started == true)
		{
			//Trying all keys for start and menu, awesome PC piece of crap
			if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetButton("Jump")
				|| Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)) 
			{
				startPressed = true;
				colorChangesTerminated = true;
				logoColorChangesTerminated = true;
			}
		}
	}
	
		
	//Rotate the logo 90 degrees
	void RotateState()
	{	
		rotateTimer += Time.deltaTime*1.5f;
		
		Vector3 newRot = logo.transform.localRotation.eulerAngles;
				
		// InverseLerp(0, 1, x) clamps the curve value to 0..1, so the yaw stays between 0 and 90
		// degrees; a curve value of 0.5 gives 45. rotateTimer reaches 1 after about 0.67 s.
		newRot.y = Mathf.InverseLerp(0f, 1f,rotateSmoothCurve.Evaluate(rotateTimer)) * 90;

		logo.transform.localRotation = Quaternion.Euler(newRot);
		
		if (rotateTimer >= 1.0f)
		{
			myState = ScaleState;
			
			//Spawn in after a certain time
			Globals.player.GetComponent<Death>().SetTimer(Globals.player.GetComponent<Death>().timeUntilRespawn - 0.5f);
			
			// The Death timer is set before this line, as the state ends.
			colorChangesTerminated = true;
		}
	}
	
	//Scale the logo flat along the y axis
	void ScaleState()
	{
		// scaleTimer grows by 2 per second, so the state lasts 1 s; the height moves toward 36 %
		// and the logo rises by up to 5.25 units as the curve goes from 0 to 1.
		scaleTimer += Time.deltaTime*2f;
		
		Vector3 newScale = logoStartScale;
		newScale.y = Mathf.Lerp(logoStartScale.y, logoStartScale.y*0.36f,
			rotateSmoothCurve.Evaluate(scaleTimer));
		
		logo.transform.localScale = newScale;
	
		Vector3 newPos = startPos;
		newPos = Vector3.Lerp(startPos, startPos+Vector3.up * 5.25f,
			rotateSmoothCurve.Evaluate(scaleTimer));

			
		logo.transform.position = newPos;
		
		if (scaleTimer >= 2.0f)
		{
			// The position is stored at the end of scaling.
			startSlamPos = newPos;
			myState = SlamDownState;
			
			colorChangesTerminated = true;
			
			Globals.player.GetComponent<Death>().SetTimer(Globals.player.GetComponent<Death>().timeUntilRespawn - 0.5f);
		}
	}
	
	//Slam down the logo onto the player
	void SlamDownState()
	{
		// slamTimer reaches 1 after 0.125 s, and MoveTowards moves at most 30 units per second, so
		// the logo travels at most about 3.75 units before the state ends, whether or not it
		// reached the target.
		slamTimer += Time.deltaTime*8f;
		
		Vector3 newPos = Vector3.MoveTowards(logo.transform.position, slamTarget.transform.position,Time.deltaTime*30f);
		logo.transform.position = newPos;
		
		if (slamTimer >= 1.0f)
		{
			myState = NoiseState;
			
			// Control is resumed just before the kill so the respawned player can move.
			player.ResumeControl();
			
			Globals.player.GetComponent<MyCharacterController>().Kill();
			Globals.player.GetComponent<Death>().SetTimer(Globals.player.GetComponent<Death>().timeUntilRespawn - 0.5f);
			
			PlayerAudio audio = Globals.player.GetComponentInChildren<PlayerAudio>();
			// The respawn sound is put off by a further 0.4 s.
			audio.SetPlayRespawnTimer(audio.GetPlayRespawnTimer() + 0.4f);
			
			colorSphere.SetCurrentRadius(0);
			
			startSlamScale = logo.transform.localScale;
			logo.SetActive(false);
			killScreenSoundLayer.Play();
			
		}
	}
	
	//The kill screen
	void NoiseState()
	{
		noiseTimer += Time.deltaTime;
		
		// Runs once, 1.8 s into the kill screen; colorSphereReset stops it from repeating.
		if (noiseTimer > 1.8f && colorSphereReset == false)
		{
			if (logo.active == true)
			{
				logo.SetActive(false);
			}
			
			colorSphere.SetCurrentRadius(0);
			colorSphereReset = true;
			
			levelSelectionMusic.Play();
		}
		
		// For the first 0.75 s the Death timer is set to the same value every frame, holding it
		// there.
		if (noiseTimer < 0.75f)
		{
			Globals.player.GetComponent<Death>().SetTimer(Globals.player.GetComponent<Death>().timeUntilRespawn - 0.5f);
		}
		
		// Once the player is alive again the camera follows them.
		if(player.IsDead() == false) {
			Globals.Camera.GetComponent<CameraScript>().targetObject = player.gameObject;
		}
	}
	
	/// <summary>
	/// Sums all 128 spectrum bins of channel 0, clamps the sum to 0..1 and scales it by the fade-in
	/// curve read at calmTimer to set background brightness; a sum of 0.4 with a fade-in of 0.5
	/// gives grey at 0.2.
	/// </summary>
	void UpdateBGFlicker()
	{
		if (calmBeatActive == false)
			return;
		
		if (calmBeatActive == true)
		{
			calmTimer += Time.deltaTime;
		}
		
		var listener = Globals.Camera.GetComponent<AudioListener>();
		
		AudioListener.GetSpectrumData(sampleArray, 0, FFTWindow.BlackmanHarris);
		
		int index = 0;
		float sampleRadiusScale = 1.0f;
		
		float totalSampleValue = 0;
		
		for (int i = 0; i < sampleArray.Length; i++)
		{
			float sample = sampleArray[i];
			
			totalSampleValue += sample;
		}
		
		float fadeIn = breakFadeInCurve.Evaluate(calmTimer);
		
		float averageSampleValue = Mathf.InverseLerp(0,1,totalSampleValue);
		
		background.renderer.material.color = Color.Lerp(Color.black, Color.white, averageSampleValue*fadeIn);
		
		
	}
	
		
	void Update ()
	{
		// The flicker runs before the state machine and is not stopped by the spawnScriptActive
		// check.
		UpdateBGFlicker();
		
		if (!spawnScriptActive)
			return;
		
		//uh, this is like, states. or something.
		if (myState != null)
		{
			myState();
		}
		
		// timer is advanced after the state runs, so states see the previous frame's value.
		timer += Time.deltaTime;
	}
	
}
