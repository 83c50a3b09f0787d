using System.Collections.Generic;
using UnityEngine;

public class BossCube4CollisionHelper : MonoBehaviour, IWeaponLaserReceiver
{
	public List<BossCube4> cubes;
	
	private Vector3 startPosition;
	
	private bool isActive;
	
	private BossCube4 cubeToTrack;
	
	void Start ()
	{
		foreach(BossCube4 cube in cubes)
		{
			cube.evolvedEvent += OnBossCubeEvolved;
		}
	
		Globals.player.GetComponent<MyCharacterController>().Respawned += OnRepawned;
		
		startPosition = transform.position;
	}
	
	public void LaserHit(Weapon laser)
	{
		// This forwards to the cube that last evolved; before any cube evolves there is none to hit.
		if (cubeToTrack)
			cubeToTrack.LaserHit(laser);
	}
	
	private void OnBossCubeEvolved(BossCube4 cube)
	{
		isActive = true;
		cubeToTrack = cube;
	}
	
	/// <summary>
	/// On respawn the helper returns to its start position and stops following until a cube evolves
	/// again.
	/// </summary>
	private void OnRepawned()
	{
		transform.position = startPosition;
		isActive = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if(isActive)
		{
			transform.rotation = cubeToTrack.transform.rotation;
			// The collider is placed 0.15 s ahead along the cube's velocity so the laser can hit
			// where the fast evolved cube is about to be.
			transform.position = cubeToTrack.transform.position + (cubeToTrack.GetCurrentVelocity() * 0.15f);
		}
	}
}
