using UnityEngine;


/// <summary>
/// Checkpoint that stores its id in the LevelsManager when the player passes, and records itself on
/// held keys so they respawn here.
/// </summary>
public class Savepoint : MonoBehaviour 
{
	public bool invisible;
	public bool dontIncludeInCheat;
	public bool spawnPlayerOnGround = true;

	// The global savepoint id as given by the levelsmanager
	private int globalSavePointID = -1;
	private AudioSource saveSound;
	
	private Color startColor;
	private Color activatedColor;
	
	private float activatedEffectTimer;
	
	private bool playActivationSound;
	
	// Use this for initialization
	void Start () 
	{
		GameObject sound = Instantiate(Resources.Load("Prefabs/Sounds/Levelsystem/Save")) as GameObject;
		sound.transform.parent = transform;
		sound.transform.position = transform.position;
		saveSound = sound.audio;
		
		activatedColor = Color.grey;
		activatedColor.a = 0.1f;
		
		Globals.beatMaster.onBeat+=OnBeat;
		
		// In mirrored view savepoints are hidden; like OnEnable, this keeps the SpawnPoint active
		// since respawns need it.
		if(Globals.Camera.GetComponent<CameraScript>().IsCameraMirrored() && gameObject.GetComponent<SpawnPoint>() == null)
		{
 			gameObject.SetActive(false);	
		}
	}
	
	void OnEnable()
	{
		if(Globals.Camera.GetComponent<CameraScript>().IsCameraMirrored() && gameObject.GetComponent<SpawnPoint>() == null)
		{
 			gameObject.SetActive(false);	
			return;
		}
	}
	
	private void OnBeat(int index)
	{
		// The save sound waits for the next beat so it plays in time with the music.
		if(playActivationSound)
		{
			if(saveSound && !invisible)
			{
				saveSound.Play();
			}
			playActivationSound = false;
		}
	}
	
	void FixedUpdate () 
	{	
	
	}
	
	void Update()
	{
		if(invisible)
			return;
		
		// if activated, run down the effect timer
		if(Globals.levelsManager.GetCurrentCheckPoint() != globalSavePointID)
		{
			 return;
		}
		else
		{
		 	if(activatedEffectTimer >= 0)
			{
				activatedEffectTimer -= Time.deltaTime*1.5f;
			}
		}
	}
	
	public int GetGlobalSavepointID()
	{
		return globalSavePointID;
	}
	
	public void SetGlobalSavepointID(int id)
	{
		globalSavePointID = id;
	}
	
	// Called by keys when collected...
	public void Save()
	{
		Globals.levelsManager.SetCurrentCheckpoint(globalSavePointID);
		playActivationSound = true;
		activatedEffectTimer = 1f;
		
		// Send message to all scripts to start effects if wanted..
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event("_saved");	
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// If the player goes trough the check point with keys.
		// Why? Explanation: to ensure that each held key is respawnable in the right order at the right spawn.
		// The last collected key should be the first for respawning-queue. ...Spawning...

		MyCharacterController character = collider.attachedRigidbody.GetComponent<MyCharacterController>();
		if(character)
		{
			// Passing the active checkpoint again does not save again.
			if(Globals.levelsManager.GetCurrentCheckPoint() != globalSavePointID)
			{
				Save();
			}
			
			if(character.GetCurrentKeys().Count > 0)
			{
				bool foundKey = false;
				foreach(Key key in character.GetCurrentKeys())
				{
					// Failsafe..
					if(key.GetLatestSavepointActivated() == null || key.GetLatestSavepointActivated().globalSavePointID != Globals.levelsManager.GetCurrentCheckPoint())
					{
						foundKey = true;
						key.SavePointActivated(this);
					}
				}

				if(foundKey)
				{
					playActivationSound = true;
				}
			}
		}
	}
	
	public void PlayerSpawnedAtThisSavepoint()
	{
		foreach(PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
		{
			fsm.Fsm.Event("_Loaded");	
		}
	}
	
	void Awake()
	{
	}
}
