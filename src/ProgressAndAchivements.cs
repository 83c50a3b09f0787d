/*
 * Records level completion. Each method grants a Steam achievement and raises the saved
 * LevelProgress to a floor, then saves. Normal mode uses achievements 1 to 3 with progress 2 to 4;
 * mirror mode uses 4 to 6 with progress 5 to 7. Progress is only ever raised, e.g. finishing level
 * 1 normally with progress 6 keeps 6.
 */
using UnityEngine;

public class ProgressAndAchivements : MonoBehaviour {
	void Start()
	{
	}

	static void GrantAchievement(string s)
	{
		// Without a Steam interface the achievement is skipped, but progress is still stored.
		if(Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Stats.SetAchievement(s);
			Steamworks.SteamInterface.Stats.StoreStats();
		}
	}

	public static void Level1Completed()
	{

		if(!MirrorModeManager.mirrorModeActive)
		{
			GrantAchievement("Achievement1");
			if(PlayerPrefs.GetInt("LevelProgress") < 2)
			{
				PlayerPrefs.SetInt("LevelProgress", 2);
			}
		}
		else{
			GrantAchievement("Achievement4");
			if(PlayerPrefs.GetInt("LevelProgress") < 5)
			{
				PlayerPrefs.SetInt("LevelProgress", 5);
			}
		}
		PlayerPrefs.Save();
	}

	public static void Level2Completed()
	{
		if(!MirrorModeManager.mirrorModeActive)
		{
			GrantAchievement("Achievement2");
			if(PlayerPrefs.GetInt("LevelProgress") < 3)
			{
				PlayerPrefs.SetInt("LevelProgress", 3);
			}
		}
		else{
			GrantAchievement("Achievement5");
			if(PlayerPrefs.GetInt("LevelProgress") < 6)
			{
				PlayerPrefs.SetInt("LevelProgress", 6);
			}
		}
		PlayerPrefs.Save();
	}

	public static void Level3Completed()
	{
		if(!MirrorModeManager.mirrorModeActive)
		{
			GrantAchievement("Achievement3");
			if(PlayerPrefs.GetInt("LevelProgress") < 4)
			{
				PlayerPrefs.SetInt("LevelProgress", 4);
			}
		}
		else{
			GrantAchievement("Achievement6");
			if(PlayerPrefs.GetInt("LevelProgress") < 7)
			{
				PlayerPrefs.SetInt("LevelProgress", 7);
			}
		}
		PlayerPrefs.Save();

	}
}
