/*
 * Debug shortcuts for scene jumping. At start it gathers every BeatLayerSwitch under the object
 * named Levels into a list sorted by globalBeatLayer, ascending. The key handler loads the menu,
 * reloads the current scene, or jumps to one of three levels. The static audioMuted flag is read
 * by the fade code to force listener volume to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cheat : MonoBehaviour {
	public const bool cheatEnabled= false;

	public GameObject keyPrefab;

	private List<BeatLayerSwitch> beatSwitches = new List<BeatLayerSwitch>();


	// Use this for initialization
	void Start () {
		GameObject l = GameObject.Find("Levels");
		if(l){
			foreach(BeatLayerSwitch s in l.GetComponentsInChildren<BeatLayerSwitch>()){
				beatSwitches.Add(s);
			}
		}
		// If no Levels object exists the list stays empty and the sort does nothing.
		beatSwitches.Sort((BeatLayerSwitch s1, BeatLayerSwitch s2) => {
			if(s1.globalBeatLayer < s2.globalBeatLayer) return -1;
			else return 1;
		});
	}
	
	
	public static bool audioMuted = false;
	
	
	void UpdateLoadLevelCheat()
	{
		// The digit shortcuts require CapsLock to be up, so CapsLock works as a separate modifier
		// for the reload combination.
		if(Input.GetKey(KeyCode.Alpha0) && !Input.GetKey(KeyCode.CapsLock))
		{
			Application.LoadLevel("Level_Menu");
		}
		if(Input.GetKey(KeyCode.CapsLock) && Input.GetKey(KeyCode.R))
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
		if(Input.GetKey(KeyCode.Alpha1) && !Input.GetKey(KeyCode.CapsLock))
		{
			// Before each level load the levels manager is reset and given the current scene name
			// as the previous level.
			Globals.levelsManager.InitializeForNewScene();
			Globals.levelsManager.SetPreviousLevel(Application.loadedLevelName);
			Application.LoadLevel("Level1_BeatsAndJumps");
		}
		if(Input.GetKey(KeyCode.Alpha2) && !Input.GetKey(KeyCode.CapsLock))
		{
			Globals.levelsManager.InitializeForNewScene();
			Globals.levelsManager.SetPreviousLevel(Application.loadedLevelName);
			Application.LoadLevel("Level2_SnakesAndLasers");
		}
		if(Input.GetKey(KeyCode.Alpha3) && !Input.GetKey(KeyCode.CapsLock))
		{
			Globals.levelsManager.InitializeForNewScene();
			Globals.levelsManager.SetPreviousLevel(Application.loadedLevelName);
			Application.LoadLevel("Level3_Scales");
		}
	}
}
