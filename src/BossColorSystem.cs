/*
 * Switches the level's colour palette each time the boss is hit. Start gathers the ColorChange
 * components under each colour folder into one list per folder. A hit advances the folder index,
 * and over the next seven frames Update alternates between the new and the previous palette before
 * settling on the new one. Applying a palette copies target materials onto the sphere's matching
 * ColorChange entries and sets the player white or black. Respawn returns to folder 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossColorSystem : MonoBehaviour {
	public Level1BossSequence bossSequence;
	public ColorSphere colorSphere;
	public List<Transform> colorFolders;
	
	/// <summary>
	/// Holds one list per entry of colorFolders, in the same order, so hitCount and
	/// previousHitCount index both.
	/// </summary>
	private List<List<ColorChange>> colorLists = new List<List<ColorChange>>();
	
	private int hitCount = 0;
	private int previousHitCount = 0;
	private int frameSwapCount = 0;
	private bool colorChangeActive = false;
	
	private bool playerIsWhite = true;
	
	public bool trailer = false;
	
	void Start () {
		bossSequence.bossHit += new Level1BossSequence.BossEvent(BossHit);
	
		Globals.player.GetComponent<MyCharacterController>().Respawned += Respawn;
		Globals.player.GetComponent<MyCharacterController>().Killed += Kill;
		
		for(int i = 0; i < colorFolders.Count; i++)
		{
			colorLists.Add(new List<ColorChange>());
		
			ColorChange[] changeArray = colorFolders[i].GetComponentsInChildren<ColorChange>();
			foreach(ColorChange change in changeArray)
			{
				colorLists[i].Add(change);
			}
		}
	}
	
	private void Kill()
	{
		if(gameObject.active)
		{
			Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.white, 1.0f);
		}
	}
	
	private void Respawn()
	{
		if(gameObject.active)
		{
			UpdateColor(0);
			// Resetting the counter and cancelling the flicker means the next hit moves to folder
			// 1 again.
			hitCount = 0;
			colorChangeActive = false;
			Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.white, 1.0f);
		}
	}
	
	private void BossHit(BossCube cube)
	{
		previousHitCount = hitCount;
		hitCount++;
		frameSwapCount = 0;
		colorChangeActive = true;
		
		// Wraps past the last folder back to 1, so folder 0 is reached only through Respawn. With
		// 4 folders, successive hits give 1, 2, 3, 1, 2.
		if(hitCount >= colorFolders.Count)
		{
			hitCount = 1;
		}
	}
	
	private void UpdateColor(int index)
	{
		// The player is white for the listed indices and black for the rest. When trailer is set,
		// the second check overrides this with a different set.
		if(index == 0 || index == 1 || index == 3 || index == 5 || index == 7 || index == 8)
		{
			Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.white, 1.0f);
		}
		else
		{
			Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.black, 1.0f);
		}
		
		if(trailer)
		{
			if(index == 0 || index == 2 || index == 4 || index == 6 || index == 7)
			{
				Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.white, 1.0f);
			}
			else
			{
				Globals.player.GetComponent<MyCharacterController>().visualPlayer.SetColor(Color.black, 1.0f);
			}
		}
	
		// The sphere's list is scanned once for every folder entry, so the cost is the product of
		// the two list sizes.
		for(int i = 0; i < colorLists[index].Count; i++)
		{
			ColorChange cubeChange = colorLists[index][i];
			List<ColorChange> sphereChangeList = colorSphere.GetColorChanges();
			
			for(int j = 0; j < sphereChangeList.Count; j++)
			{
				ColorChange sphereChange = sphereChangeList[j];
				
				// Entries are matched by shared material identity, and the sphere entry takes the
				// folder entry's target material.
				if(sphereChange.sharedMaterial == cubeChange.sharedMaterial)
				{
					sphereChange.targetColorMaterial = cubeChange.targetColorMaterial;
				}
			}
		}
	}
	
	private void Update()
	{
		if(colorChangeActive)
		{
			// Frames 0, 2, 4 and 6 show the new palette and frames 1, 3 and 5 the previous one, so
			// the flicker ends on the new palette after seven frames.
			if(frameSwapCount == 0 || frameSwapCount == 2 || frameSwapCount == 4 || frameSwapCount == 6)
			{
				UpdateColor(hitCount);
			}
			else if(frameSwapCount == 1 || frameSwapCount == 3 || frameSwapCount == 5)
			{
				UpdateColor(previousHitCount);
			}
			
			frameSwapCount++;
			if(frameSwapCount == 7)
			{
				colorChangeActive = false;
			}
		}
	}
}
