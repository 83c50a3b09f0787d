/*
 * Places the paused player at level entry, either above an invisible floor at this point or at the
 * mirror spawn point when coming back from mirror mode, then hands control back once the player
 * has landed. Start positions the player and sets up sound, camera and black screen; Update then
 * runs a timed sequence. After 0.1 s the black screen and invisible floor are removed; once the
 * player is on the ground past 0.25 s and stays flagged for another 0.1 s, control resumes and the
 * script stops. With dontSpawn set, Update only hides the black screen after 0.75 s.
 */
using UnityEngine;

//Script that controls how the player is spawned when he enters a level near a checkpoint
public class SpawnPoint : Savepoint
{
	public Renderer blackScreen;

	//Invisible platform the player stands on at first
	public GameObject invisibleFloor;

	//Wether the player should be spawned or not
	public bool dontSpawn = false;
	
	MyCharacterController player;
	
	float timer = 0f;
	float playerOnGroundTimer = 0f;
	bool playerOnGround = false;
	bool characterSpawned = false;
	
	
	public Transform mirrorSpawnPoint;
	public Transform mirrorSpawnEffect;
	public AudioSource mirrorSpawnSound;
	float mirrorSpawnTimer = 0.0f;
	
	public AudioSource mirrorTrack;
	
	bool spawnScriptActive = true;
	
		
	void Start ()
	{
		// Without a player there is nothing to place, so the rest of Start is skipped.
		if (Globals.player == null) {
			return;
		}
	
		player = Globals.player.GetComponent<MyCharacterController>();
		player.PauseControl();
		
		Vector3 playerPos = transform.position;
		playerPos.z = 0;
		playerPos.y = invisibleFloor.transform.position.y + 2;
		
		if (MirrorModeManager.respawnFromMirror == true)
		{
			playerPos = player.GetProperGroundSpawnPos(mirrorSpawnPoint.position, true);
			
			mirrorSpawnSound.Play();
			
			if (PlayerAudio.leftOverMirrorDeathSound != null)
			{
				AudioSync sync = PlayerAudio.leftOverMirrorDeathSound.GetComponent<AudioSync>();
				
				sync.fadeOutTime = 2.0f;
				sync.Mute();
			}
			
			// A mirror respawn always spawns the player, whatever dontSpawn was set to.
			dontSpawn = false;
			
			if (mirrorTrack != null)
			{
				mirrorTrack.audio.Stop();
				mirrorTrack.audio.Play();
				mirrorTrack.mute = false;
				
			}
			
			
		}
		
		player.transform.position = playerPos;
			
		// When not spawning, the camera follows this savepoint object instead of the player.
		if (dontSpawn && !MirrorModeManager.respawnFromMirror)
		{
			if (mirrorSpawnEffect != null)
				mirrorSpawnEffect.renderer.enabled = false;
			
			Globals.Camera.GetComponent<CameraScript>().targetObject = gameObject;
		}
		
		renderer.enabled = false;
		
		if (dontSpawn == true)
		{		
			blackScreen.transform.localScale = new Vector3 (35,35,1);			
		}
		
	}
	
	//Update(): Spawns the player
	void Update ()
	{
		if (!spawnScriptActive)
			return;
		
		if (MirrorModeManager.respawnFromMirror == true)
		{
			player.visualPlayer.GetComponent<VisualShapes>().SetVisualState(VisualPlayer.VisualState.respawn);
			
			if (mirrorSpawnEffect != null)
				mirrorSpawnEffect.localScale = Vector3.Lerp(new Vector3(30,30,1), new Vector3(0.75f, 0.75f,0.75f), mirrorSpawnTimer / 0.25f);
				
		}
		
		mirrorSpawnTimer += Time.deltaTime;
		
		timer += Time.deltaTime;
	
		if (dontSpawn == true)
		{			
			if (timer > 0.75f && blackScreen.enabled == true) {
				blackScreen.enabled = false;		
			}
		
			return;
		}
		
		if (characterSpawned == false)
		{
			if (timer > 0.1f) {		
				blackScreen.enabled = false;
				invisibleFloor.SetActive(false);
				
				characterSpawned = true;
				// Resetting the timer makes the 0.25 s ground check count from the moment the
				// floor was removed.
				timer = 0;
			}
		}
		else
		{			
			if (timer > 0.25f && player.IsOnGround())
			{
				// The flag latches, so leaving the ground again does not restart the 0.1 s count.
				playerOnGround = true;
			}
			
			if(playerOnGround)
			{
				playerOnGroundTimer += Time.deltaTime;
				if(playerOnGroundTimer > 0.1f)
				{
					player.ResumeControl();
					
					spawnScriptActive = false;
					
					if (mirrorSpawnEffect != null)
					mirrorSpawnEffect.renderer.enabled = false;
					
				}
			}
		
		}
		
		

	}
	

	
}
