using UnityEngine;
using System.Collections.Generic;

// Handles all savepoints

public class LevelsManager : MonoBehaviour  
{
	private int currentLevel;
	private int currentCheckPoint;
	private List<Savepoint> savepoints = new List<Savepoint>();
	private GameObject levelsFolder;
	
	private string previousLevel = string.Empty;
	
	public int GetCurrentCheckPoint()
	{
		return currentCheckPoint;
	}
	
	public void SetPreviousLevel(string s)
	{
		previousLevel = s;
	}
	
	public string GetPreviousLevel()
	{
		return previousLevel;
	}
	
	public Savepoint GetSavepoint()
	{
		// An entry is null once its savepoint object is destroyed, as after a scene change; the
		// list is then rebuilt.
		if(savepoints[currentCheckPoint] == null)
		{
			DistributeSavepointIDs();
			DisablePreviousCheckPoint();
		}
		
		Savepoint sp = savepoints[currentCheckPoint];
		
		return sp;
	}
	
	public void SetCurrentCheckpoint(int id)
	{
		currentCheckPoint = id;
	}
	
	public void IncreaseLevel()
	{
		currentLevel +=1;
	}
	
	public void IncreaseCheckPoint()
	{
		currentCheckPoint +=1;
	}
	
	public void InitializeForNewScene()
	{
		DistributeSavepointIDs();
		DisablePreviousCheckPoint();
		currentCheckPoint = 0;
	}
		
	// Use this for initialization
	void Awake () 
	{
		Globals.levelsManager = this;
		
		InitializeForNewScene();
	}
	
	/// <summary>
	/// Bubble sort by x, ascending; swapped means another pass is still needed.
	/// </summary>
	private Savepoint[] SortLevelSavePoints( Savepoint[] savepoints)
	{
		// quick and dirty..
		List<Savepoint> list = new List<Savepoint>(savepoints);
		
		bool swapped = true;
		while(swapped)
		{
			swapped = false;
			for(int i=0;i<list.Count-1;i++)
			{
				if(list[i].transform.position.x > list[i+1].transform.position.x)
				{
					Savepoint tmp = list[i];
					list[i] = list[i+1];
					list[i+1] = tmp;
					swapped = true;
				}
				
			}
		}
		
		return list.ToArray();
	}
	
	public GameObject GetLevelsFolder()
	{
		return levelsFolder;
	}
	
	/// <summary>
	/// Ids come from list order: 0 is the spawn point, then savepoints left to right. Needs an
	/// object named Levels holding a SpawnPoint.
	/// </summary>
	private void DistributeSavepointIDs()
	{
		savepoints.Clear();
		
		// Give every savepoint an id, the spawnpoint should have 0 and the following savepoints are ordered by an increasing position-x value..
		levelsFolder = GameObject.Find("Levels");
		
		int index = 0;
		
		SpawnPoint spawnPoint = levelsFolder.GetComponentInChildren<SpawnPoint>();
		savepoints.Add(spawnPoint);
		spawnPoint.SetGlobalSavepointID(index);
		index+=1;
		
		Savepoint[] levelSavepoints = levelsFolder.gameObject.GetComponentsInChildren<Savepoint>();
		levelSavepoints = SortLevelSavePoints(levelSavepoints);
		
		foreach(Savepoint sp in levelSavepoints)
		{
			// The SpawnPoint is also a Savepoint and already holds id 0, so it is skipped here.
			if(sp is SpawnPoint == true)
				continue;
			savepoints.Add(sp);
			sp.SetGlobalSavepointID(index);
			index+=1;
		}
	}
	
	private void DisablePreviousCheckPoint()
	{		
		// Check point before current
		for(int i=0; i<currentCheckPoint; i+=1)
		{
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
}
