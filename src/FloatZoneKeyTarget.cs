/*
 * Moves a key between three target points on beats until it is collected or used, and every beat
 * handler waits until EnableKetTargetUpdate is called. A warp beat steps back and forth along the
 * targets. A move beat lifts the key six units above the current target and nearly freezes it, and
 * Update clears that after 0.35 s. Pickup, use and player respawn change which audio is muted or
 * stopped.
 */
using UnityEngine;

public class FloatZoneKeyTarget : MonoBehaviour
{
	public Key key;
	public AudioSource moveTestSound;

	public BeatListener warpBeat;
	public BeatListener moveBeat;
	public BeatListener muteKeyAfterPickupBeat;
	
	public Transform keyTarget;
	public System.Collections.Generic.List<Transform> targets;

	public AudioSource muteThisTrackOnPickup;
	public AudioSource stopThisSoundOnPickup;
	public Transform upPos;
	
	int currentIndex = 1;
	int sign = 1;

	bool isEnabled;
	void Start()
	{
		warpBeat.onBeat += OnWarpBeat;
		moveBeat.onBeat += OnMoveBeat;
		muteKeyAfterPickupBeat.onBeat += OnMuteKey;
		key.keyCollectedEvent += OnKeyPickup;

		key.keyUsedEvent+= OnKeyUse;
		
		MyCharacterController mcc = Globals.player.GetComponent<MyCharacterController>();
		mcc.Respawned += PlayerRespawned;
	}

	public void EnableKetTargetUpdate()
	{
		isEnabled = true;
	}

	void OnMuteKey()
	{
		if(!isEnabled)
		return;

		if(key.IsKeyCollected())
		{
			key.collectedLoopSound.audio.mute = true;
		}
	}
	
	void OnKeyPickup()
	{
		muteThisTrackOnPickup.GetComponent<AudioSync>().Mute();
		stopThisSoundOnPickup.Stop();
	}

	void OnKeyUse()
	{
		muteThisTrackOnPickup.Stop();
	}

	void PlayerRespawned()
	{
		if(!isEnabled)
			return;
		if(key.IsKeyCollected() || key.IsKeyInUse())
			return;

		key.collectedLoopSound.audio.mute = false;
		
		muteThisTrackOnPickup.GetComponent<AudioSync>().UnMute();
	}

	void OnWarpBeat()
	{
		if(!isEnabled)
			return;
		if(key.IsKeyCollected() || key.IsKeyInUse())
			return;

		// The index bounces between 0 and 2. Starting at 1 with sign 1 it visits 2, 1, 0, 1, 2, so
		// targets needs at least three entries.
		if(currentIndex==2)
		{
			sign = -1;
		}
		else if(currentIndex==0)
		{
			sign = 1;
		}

		currentIndex += sign;

		keyTarget.position = targets[currentIndex].position;

		

		Vector3 v = key.transform.position;
		// Only x snaps to the new target, and the key keeps its y and z.
		v.x = targets[currentIndex].position.x;
		key.transform.position = v;
	}

	bool moveSet;
	float timer = stillTime;
	const float stillTime = 0.35f;

	void OnMoveBeat()
	{
		if(!isEnabled)
			return;
		
		if(key.IsKeyCollected() || key.IsKeyInUse())
			return;
		
		moveSet = true;
		
		if(moveTestSound)
		moveTestSound.Play();
			
		key.transform.position = targets[currentIndex].position+ Vector3.up*6;
		
		// A tiny positive value keeps Key away from its default speed of 4, which applies at zero
		// or below, so the key hangs almost still.
		key.overridedMoveSpeed = 0.000001f;
	}

	void Update()
	{
		if(key.IsKeyCollected())
		{
			if(key.overridedMoveSpeed != 0 )
			{
				key.overridedMoveSpeed = 0;
			}
		}
		if(moveSet)
		{
			timer -= Time.deltaTime;
			
			// After stillTime the override returns to zero, and Key moves at its default speed
			// again.
			if(timer <= 0)
			{
				timer = stillTime;
				moveSet = false;
				
				key.overridedMoveSpeed = 0;
			}
		}
	}
}
