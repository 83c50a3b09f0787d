/*
 * Title screen run as a state machine: Update calls the current state delegate each frame. The
 * states go from fade-in, to a blinking start prompt, to a short start-pressed sequence, to level
 * selection. Beats from the BeatListener on the same object drive it: the first beat shows the
 * prompt, later beats blink logo letters, and after start each beat plays one letter's animation.
 * The letter, plane, screen and timer lists are filled in Start with three entries each, indexed 0
 * to 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleScreenOLD : MonoBehaviour {
	
	public Renderer pushStartSign;
	public Renderer selectStageSign;
	
	public Renderer foreground;
	public Renderer background;
	
	bool startButtonPressed = false;
	
	private List<GameObject> letters = new List<GameObject>();
	
	public Animation animation_O;
	public Animation animation_V;
	public Animation animation_A;
	public Transform rotationPivot_O;
	public Transform rotationPivot_V;
	public Transform rotationPivot_A;
	public float animationSpeed = 0.75f;
	
	public float triangleWidthScale = 1.2f;
	private float triangleStartScale;
	
	private List<Renderer> blinkPlaneLetters = new List<Renderer>();
	public Renderer blinkPlane_O;
	public Renderer blinkPlane_V;
	public Renderer blinkPlane_A;
	
	private Color blinkPlaneStartColor;
	
	private float fadeIn = -0.5f;
	

	
	delegate void MyState();
	private MyState myState;
	

	
	int index;
	bool glitchStarted;
	bool animateLogo;
	int letterIndex;
	bool endScaleStarted;
	void Start () {
		// All three logo animations are frozen. O is parked at the end of V's clip so it can later
		// play backward, while V and A sit at their first frame.
		animation_O[animation_O.clip.name].speed = 0;
		animation_O[animation_O.clip.name].time = animation_V[animation_V.clip.name].length;
		animation_V[animation_V.clip.name].speed = 0;
		animation_V[animation_V.clip.name].time = 0;
		animation_A[animation_A.clip.name].speed = 0;
		animation_A[animation_A.clip.name].time = 0;
		
		
		// V's initial width is the base scale for both V and A.
		triangleStartScale = animation_V.transform.localScale.x;

		letters.Add(animation_O.gameObject);
		letters.Add(animation_V.gameObject);
		letters.Add(animation_A.gameObject);
		blinkPlaneLetters.Add(blinkPlane_O);
		blinkPlaneLetters.Add(blinkPlane_V);
		blinkPlaneLetters.Add(blinkPlane_A);

		// One slot per level so indices 0 to 2 are valid in the blink and colour updates.
		blinkTimers.Add(0);
		blinkTimers.Add(0);
		blinkTimers.Add(0);
		levelColorTimer.Add(0);
		levelColorTimer.Add(0);
		levelColorTimer.Add(0);
		levelScreens.Add(level1Screen);
		levelScreens.Add(level2Screen);
		levelScreens.Add(level3Screen);
		
		blinkPlaneStartColor = blinkPlane_O.material.color;
		
		// Requires a BeatListener on the same object.
		GetComponent<BeatListener>().onBeat += OnBeat;
		
		
		
		pushStartSign.enabled = false;
		
		myState = FadeInState;
	}



	void OnBeat()
	{
		// Index 0 handles only the very first beat, switching from fade-in to the ready state.
		switch(index)
		{
		case 0:
			myState= ReadyToStartState;
			pushStartSign.enabled = true;
			index++;
			break;
		case 1:
			if(!startButtonPressed){
				BlinkLetter();
			}
			// After start, each beat plays the next letter in O, V, A order; beats after the third
			// do nothing.
			if(startButtonPressed && disableSignTimer > 0){
				if(letterIndex == 0){
					// Negative speed plays O backward from where Start parked it.
					animation_O[animation_O.clip.name].speed = -animationSpeed;
					animation_O.Play();
				}
				else if(letterIndex == 1){
					animation_V[animation_V.clip.name].speed = animationSpeed;
					animation_V.Play();
				}
				else if(letterIndex == 2){
					animation_A[animation_A.clip.name].speed = animationSpeed;
					animation_A.Play();
				}
				letterIndex++;
			}
			break;
		}
		
	}
	
	void UpdateTriangleWidthScales(){
		// For the second letter, increase the geometry width.
		float letter_V_time = Vector3.Dot(rotationPivot_V.forward, Vector3.down);
		// With the dot product at 1 the scale is the base width; at 90 degrees it reaches 1.2
		// times. Beyond that, Mathf.Lerp clamps to the maximum.
		float letter_V_scale = 1 - letter_V_time;
		
		Vector3 newV_scale = animation_V.transform.localScale;
		newV_scale.x = Mathf.Lerp(triangleStartScale, triangleStartScale * triangleWidthScale, letter_V_scale);
		animation_V.transform.localScale = newV_scale;
		
		
		float letter_A_time = Vector3.Dot(rotationPivot_A.forward, Vector3.up);
		float letter_A_scale = 1 - letter_A_time;
		
		Vector3 newA_scale = animation_A.transform.localScale;
		newA_scale.x = Mathf.Lerp(triangleStartScale, triangleStartScale * triangleWidthScale, letter_A_scale);
		animation_A.transform.localScale = newA_scale;
	}
	
	
	
	void UpdateFadeIn()
	{
		fadeIn += Time.deltaTime;
		
		Color c = foreground.material.color;
		// fadeIn starts at -0.5, so the foreground stays opaque for half a second, then vanishes
		// within 0.01 s.
		c.a = 1 - Mathf.InverseLerp(0, 0.01f, fadeIn);
		foreground.material.color = c;
	}
	
	void FadeInState()
	{
		UpdateFadeIn();
	}
	
	float blinkTimer;
	float disableSignTimer;
	void ReadyToStartState()
	{
		UpdateBackgroundBlink();
		
		blinkTimer += Time.deltaTime;
		// The prompt toggles every 0.15 s.
		if(blinkTimer >= 0.15f)
		{
			pushStartSign.enabled = !pushStartSign.enabled;
			blinkTimer = 0;
		}
		
		
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
		{
			myState = StartPressedState;
			pushStartSign.enabled = true;
			startButtonPressed = true;
			pushStartSign.enabled = false;
		}
	}
	
	void StartPressedState()
	{
		UpdateBackgroundBlink();
		
		blinkTimer += Time.deltaTime;
		
		disableSignTimer += Time.deltaTime;
		
		// After 1.25 s the level screens and letter planes are shown; the background blink hid the
		// planes once 0.5 s had passed.
		if(disableSignTimer > 1.25f){
			myState = LevelSelectionState;
			
			level1Screen.renderer.enabled = true;
			level2Screen.renderer.enabled = true;
			level3Screen.renderer.enabled = true;
			
			foreach(Renderer r in blinkPlaneLetters){
				r.enabled = true;
			}
			
		}else
		{
			// Until then the prompt is kept hidden.
			if(blinkTimer >= 0.05f)
			{
				pushStartSign.enabled = false;
				blinkTimer = 0;
			}
		}
	}

	
	public Renderer level1Screen;
	public Renderer level2Screen;
	public Renderer level3Screen;
	
	private List<Renderer> levelScreens = new List<Renderer>();
	private List<float> blinkTimers = new List<float>();
	private List<float> levelColorTimer = new List<float>();
	
	void UpdateBlink()
	{
		levelSelectTimer += Time.deltaTime;
		
		nextBlinkTimer -= Time.deltaTime;
		if(nextBlinkTimer <= 0)
		{
			// Every 0.4 s the selected letter's plane flashes. InverseLerp(0.1, 0.4) maps a timer
			// of 0.25 to a half-white blend, fading to the start colour once the timer reaches
			// 0.1.
			nextBlinkTimer = 0.4f;
			blinkTimers[levelSelectIndex] = 0.4f;
		}

		for(int i = 0; i < 3; i++)
		{
			blinkTimers[i] = Mathf.Max(0, blinkTimers[i] - Time.deltaTime );
		}

		int index = 0;
		foreach(Renderer r in blinkPlaneLetters)
		{
			r.material.color = Color.Lerp(blinkPlaneStartColor, Color.white, Mathf.InverseLerp(0.1f, 0.4f, blinkTimers[index]));
			index++;
		}
	}
	
	void UpdateLevelColor(){
		Color zeroColor = Color.white;
		zeroColor.a = 0;
		for(int i = 0; i < 3; i++)
		{
			if(levelSelectIndex == i)
			{
				// The selected screen fades in over 0.25 s; the others fade out five times faster,
				// in 0.05 s.
				levelColorTimer[i] = Mathf.Min(0.25f, levelColorTimer[i] + Time.deltaTime);
			}
			else
			{
				levelColorTimer[i] = Mathf.Max(0, levelColorTimer[i] - Time.deltaTime * 5);
			}
			levelScreens[i].material.color = Color.Lerp(zeroColor, Color.white, levelColorTimer[i]/0.25f);
		}
	}
	
	float levelSelectTimer;
	int levelSelectIndex = 0;
	
	float nextBlinkTimer = 0;
	void LevelSelectionState()
	{
		UpdateBlink();
		
		UpdateLevelColor();
		
		
		blinkTimer += Time.deltaTime;
		if(blinkTimer >= 0.15f)
		{
			selectStageSign.enabled = !selectStageSign.enabled;
			blinkTimer = 0;
		}
		
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			// Selection is clamped to 0..2, and moving flashes the newly selected letter.
			levelSelectIndex = Mathf.Max(0, levelSelectIndex - 1 );
			blinkTimers[levelSelectIndex] = 0.3f;
			
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			levelSelectIndex = Mathf.Min(2, levelSelectIndex + 1 ); 
			blinkTimers[levelSelectIndex] = 0.3f;
			
		}
		
		if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
		{
			string levelToLoad = string.Empty;
			if(levelSelectIndex == 0)
			{
				levelToLoad = "Level1_BeatsAndJumps";
			}
			else if(levelSelectIndex == 1)
			{
				levelToLoad = "Level2_LasersAndSpeed";
			}
			
			// Loading needs a non-empty scene name and a levels manager.
			if(levelToLoad != string.Empty && Globals.levelsManager)
			{
				Globals.levelsManager.SetPreviousLevel(Application.loadedLevelName);
				Application.LoadLevel(levelToLoad);
				Globals.levelsManager.InitializeForNewScene();
			}
		}
	}
	
	
	int letterBlinkIndex = -1;
	float backgroundBlinkTimer = 0;
	
	/// <summary>
	/// Restarts the 0.3 s background blink and cycles the highlighted letter 0, 1, 2, 0.
	/// </summary>
	void BlinkLetter()
	{
		backgroundBlinkTimer = 0.3f;
		
		letterBlinkIndex++;
		
		if(letterBlinkIndex == blinkPlaneLetters.Count)
		{
			letterBlinkIndex = 0;
		}
	}
	
	void UpdateBackgroundBlink()
	{
		Color zeroColor = Color.white;
		zeroColor.a = 0;
		
		backgroundBlinkTimer -= Time.deltaTime;
		
		// make the blink timer a lot faster when start is pressed
		if(startButtonPressed)
		{
			// After start the blink timer runs three times as fast.
			backgroundBlinkTimer -= Time.deltaTime * 2;
		}
		
		if(!startButtonPressed)
		{
			// Nothing blinks until a beat has called BlinkLetter.
			if(letterBlinkIndex == -1)
				return;
			
			foreach(Renderer r in blinkPlaneLetters[letterBlinkIndex].GetComponentsInChildren<Renderer>())
			{			
				// A timer of 0.2 or more gives transparent white, fading back to the start colour
				// at 0, e.g. 0.1 is halfway.
				r.material.color = Color.Lerp(blinkPlaneStartColor, zeroColor, Mathf.InverseLerp(0, 0.2f, backgroundBlinkTimer));
			}
		}
		else
			if(disableSignTimer < 0.5f)
		{
			foreach(Renderer ro in blinkPlaneLetters)
			{
				foreach(Renderer ri in ro.GetComponentsInChildren<Renderer>())
				{			
					ri.material.color = Color.Lerp(blinkPlaneStartColor, zeroColor, Mathf.InverseLerp(0, 0.2f, backgroundBlinkTimer));
				}
			}
			
			if(backgroundBlinkTimer < 0)
			{
				BlinkLetter();
			}
			
		}else
		{
			// After that the planes stay hidden until level selection shows them again.
			foreach(Renderer r in blinkPlaneLetters)
			{
				
				r.enabled = false;
			}
		}
		
		
	}
	
	
	// Update is called once per frame
	void Update() 
	{
		// The state is null until Start assigns the fade-in state.
		if(myState != null)
			myState();
		
		// The letter widths follow the rotation pivots in every state.
		UpdateTriangleWidthScales();
	}
}
