/*
 * Plays the player spawn sequence in fixed steps. StartEffects pauses control and sets a countdown
 * of timeTillAppear plus spawnTime. After timeTillAppear seconds, the spawn FSM event is sent once
 * and the player fades over spawnTime, with control coming back at zero. Separately, a white
 * screen is shrunk along whiteScreenCurve until it vanishes.
 */
using UnityEngine;

public class LevelSpawnEffects : MonoBehaviour 
{
	public Texture whiteTexture;
	
	public float timeTillAppear = 1.0f;
	public float spawnTime = 1.0f;
	
	public float screenFadeinTime = 0.5f;
	
	public GameObject whiteScreen;
	public AnimationCurve whiteScreenCurve;
	
	float screenFadeTimer = 0.0f;

	bool screenFading = false;
	bool playerFadeStarted = false;
	
	float timer = 0.0f;
	
	bool beamStarted = false;
	
	float beamTimer = 0.0f;

	Vector3 startLocalScale;

	MyCharacterController player;
	
	void Start () 
	{
		player = Globals.player.GetComponent<MyCharacterController>();
		
		// player respawn stuff
		renderer.enabled = false;
		
		Vector3 newScale = new Vector3(30.0f, 30.0f, 1.0f);
		whiteScreen.transform.localScale = newScale;
		// The 30 by 30 size is the base that whiteScreenCurve multiplies.
		startLocalScale = newScale;
	}

	void StartEffects()
	{		
		player.PauseControl();
		
		playerFadeStarted = true;
		timer = spawnTime + timeTillAppear;
	}

	void FixedUpdate()
	{
		if(playerFadeStarted)
		{
			timer = Mathf.Max(0.0f, timer -= Time.deltaTime);
		
			// This reduces to timer below spawnTime, which is reached timeTillAppear seconds after
			// StartEffects.
			if(timer < spawnTime + timeTillAppear - timeTillAppear)
			{ 
				if(!beamStarted)
				{
					// beamStarted makes sure every PlayMakerFSM on this object gets "_StartSpawn"
					// only once.
					foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
						fsm.Fsm.Event("_StartSpawn");
					
					beamStarted = true;
				}
			
			    // Example: spawnTime 1 and timer 0.25 give a scale of 0.75, so SetColor receives
			    // 0.25; the value falls from 1 to 0 as the timer runs out.
			    float scale = Mathf.Lerp(0.0f, 1.0f, 1.0f - (timer / spawnTime));
				
				player.SetColor(Color.white, 1.0f - scale);
				
				if(timer <= 0.0f)
				{
					playerFadeStarted = false;
					player.ResumeControl(); // re-enables control 
				}
			}
		}

		if(beamStarted)
		{
			beamTimer += Time.deltaTime;

			Vector3 newScale = whiteScreen.transform.localScale;
			newScale.x = whiteScreenCurve.Evaluate(beamTimer) * startLocalScale.x;
			newScale.y = whiteScreenCurve.Evaluate(beamTimer) * startLocalScale.y;
			
			whiteScreen.transform.localScale = newScale;
			
			// Once the curve brings the screen to zero width, it is deactivated and scaling stops.
			if(newScale.x <= 0.0f)
			{
				whiteScreen.active = false;
				beamStarted = false;
			}
		}
	}
}
