/*
 * Keeps a pool of twelve hidden beamer objects and spawns a predefined wave of them after
 * StartSpawnSequence runs. Spawning happens on selected steps, each time the global beat reaches
 * index 10. At sequence start the wave ids 0 to 7 are shuffled, and each spawning step consumes
 * the next id. Warp and attack callbacks from every beamer are forwarded as events to each
 * PlayMakerFSM on this object. While the sequence runs, SequenceParent follows the player's height
 * every physics step. The player's death stops further spawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeatJumperSpawner : MonoBehaviour {
	public Transform SequenceParent;
	public GameObject BeatJumperObject;
	private List<GameObject> beatBeamersPool = new List<GameObject>();
	private List<int> waveIds = new List<int>();
	private bool sequenceStarted;
	private int spawnId;
	private int spawnSequenceId;

	// Use this for initialization
	void Start () {
		Globals.beatMaster.onBeat += OnBeat;
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Killed += OnPlayerKilled;		
		// Handlers are attached once per pooled object here, so reusing an object adds no further
		// subscriptions.
		for (int i = 0; i < 12; i++) {
			GameObject beater = GameObject.Instantiate(BeatJumperObject) as GameObject;
			beater.name = "Beamer" + i;
			// Pooled objects sit beside this spawner under its parent, not under it.
			beater.transform.parent = this.transform.parent;
			beater.active = false;
			beatBeamersPool.Add(beater);
			beater.GetComponent<BeatBeamer>().WarpEvent += BeamerWarped;
			beater.GetComponent<BeatBeamer>().AttackEvent += BeamerAttacked;
		}
	}

	private void OnPlayerKilled() {
		sequenceStarted = false;
	}

	public void StartSpawnSequence ()
	{
		sequenceStarted = true;
		spawnId = 0;
		spawnSequenceId = 0;
		GenerateRandomWaveIds();
	}

	/// <summary>
	/// Draws without replacement: each pass moves a random remaining id from ids into waveIds. For
	/// example, picking index 3 from [0..7] appends 3 and leaves seven ids. The result holds 0 to 7
	/// exactly once each, in random order.
	/// </summary>
	private void GenerateRandomWaveIds() {
		List<int> ids = new List<int> ();
		for (int i = 0; i < 8; i++) {
			ids.Add(i);
		}
		waveIds.Clear();
		while (ids.Count > 0) {
			// The integer overload of Random.Range excludes its upper bound, so randId is always a
			// valid index.
			int randId = Random.Range(0, ids.Count);
			waveIds.Add(ids[randId]);
			ids.RemoveAt(randId);
		}
	}

	private void BeamerWarped() {
		foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
	    {
		    fsm.Fsm.Event("_BeamerWarped");
	    }
	}
	
	private void BeamerAttacked() {
		foreach (PlayMakerFSM fsm in GetComponents<PlayMakerFSM>())
	    {
		    fsm.Fsm.Event("_BeamerAttacked");
	    }
	}

	/// <summary>
	/// Returns the first inactive object; if all twelve are active, every one is deactivated and
	/// the first is reused, which clears all beamers on screen.
	/// </summary>
	private GameObject GetAvailableBeamer() {
		foreach (GameObject beamer in beatBeamersPool) {
			if (!beamer.active) {
				return beamer;
			}
		}
		foreach (GameObject beamer in this.beatBeamersPool) {
			beamer.SetActive(false);
		}
		return beatBeamersPool[0];
	}

	/// <summary>
	/// The same warpIds list is handed to every jumper in a wave; BeatBeamer only reads it.
	/// </summary>
	private void CreateJumper (float x, float warpDist, List<int> warpIds, bool fromBelow) {
		GameObject beamer = GetAvailableBeamer();
		beamer.SetActive(true);
		BeatBeamer script = beamer.GetComponent<BeatBeamer>();
		script.InitializeJumper(x, warpDist, warpIds, fromBelow);
	}

	/// <summary>
	/// spawnId counts index-10 beats since the sequence began. Only steps 0, 2, 4, 6, 8, 9, 10 and
	/// 11 spawn, which is eight waves and matches the eight shuffled ids. For example, step 2 uses
	/// waveIds[1] and step 9 uses waveIds[5]. Steps 9 and 11 enter from below; steps past 11 do
	/// nothing.
	/// </summary>
	private void SpawnJumpers (int spawnId) {
		switch (spawnId) {
		case 0:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 2:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 4:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 6:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 8:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 9:
			SpawnWave(waveIds[spawnSequenceId], true);
			spawnSequenceId += 1;
			break;
		case 10:
			SpawnWave(waveIds[spawnSequenceId], false);
			spawnSequenceId += 1;
			break;
		case 11:
			SpawnWave(waveIds[spawnSequenceId], true);
			spawnSequenceId += 1;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Each wave builds a fresh list of warp beats and creates three or four jumpers, each with a
	/// start x and a per-warp sideways distance. In wave 0 the outer jumpers at -6 and 6 each close
	/// in by 2 while the middle one stays put. In wave 1 all three shift right by 1.33 on beats 2,
	/// 4 and 8.
	/// </summary>
	private void SpawnWave (int waveId, bool frombelow) {
		List<int> warpBeats = new List<int>();
		switch (waveId) {
		case 0:
			warpBeats.Clear();
			warpBeats.Add(2);
			CreateJumper(-6.0f, 2.0f, warpBeats, frombelow);
			CreateJumper(0.0f, 0.0f, warpBeats, frombelow);
			CreateJumper(6.0f, -2.0f, warpBeats, frombelow);
			break;
		case 1:
			warpBeats.Clear();
			warpBeats.Add(2);
			warpBeats.Add(4);
			warpBeats.Add(8);
			CreateJumper(-6.0f, 1.33f, warpBeats, frombelow);
			CreateJumper(-2.0f, 1.33f, warpBeats, frombelow);
			CreateJumper(2.0f, 1.33f, warpBeats, frombelow);
			break;
		case 2:
			warpBeats.Clear();
			warpBeats.Add(2);
			CreateJumper(-3.0f, -3.0f, warpBeats, frombelow);
			CreateJumper(0.0f, 0.0f, warpBeats, frombelow);
			CreateJumper(3.0f, 3.0f, warpBeats, frombelow);
			break;
		case 3:
			warpBeats.Clear();
			warpBeats.Add(2);
			warpBeats.Add(4);
			warpBeats.Add(8);
			CreateJumper(6.0f, -1.33f, warpBeats, frombelow);
			CreateJumper(2.0f, -1.33f, warpBeats, frombelow);
			CreateJumper(-2.0f, -1.33f, warpBeats, frombelow);
			break;
		case 4:
			warpBeats.Clear();
			warpBeats.Add(2);
			CreateJumper(6.0f, -3.0f, warpBeats, frombelow);
			CreateJumper(1.5f, -3.0f, warpBeats, frombelow);
			CreateJumper(-3.0f, -3.0f, warpBeats, frombelow);
			break;
		case 5:
			warpBeats.Clear();
			warpBeats.Add(2);
			CreateJumper(-3.0f, -1.0f, warpBeats, frombelow);
			CreateJumper(0.0f, 0.0f, warpBeats, frombelow);
			CreateJumper(3.0f, 1.0f, warpBeats, frombelow);
			break;
		case 6:
			warpBeats.Clear();
			warpBeats.Add(2);
			warpBeats.Add(4);
			warpBeats.Add(8);
			CreateJumper(-6.0f, 1.33f, warpBeats, frombelow);
			CreateJumper(-2.0f, 1.33f, warpBeats, frombelow);
			CreateJumper(2.0f, 1.33f, warpBeats, frombelow);
			break;
		case 7:
			warpBeats.Clear();
			warpBeats.Add(2);
			CreateJumper(-5.0f, -1.0f, warpBeats, frombelow);
			CreateJumper(-2.0f, 1.0f, warpBeats, frombelow);
			CreateJumper(2.0f, -1.0f, warpBeats, frombelow);
			CreateJumper(5.0f, 1.0f, warpBeats, frombelow);
			break;
		case 8:
			warpBeats.Clear();
			warpBeats.Add(4);
			CreateJumper(-6.0f, 1.5f, warpBeats, frombelow);
			CreateJumper(-2.5f, 1.5f, warpBeats, frombelow);
			CreateJumper(1.0f, 1.5f, warpBeats, frombelow);
			CreateJumper(4.5f, 1.5f, warpBeats, frombelow);
			break;
		case 9:
			warpBeats.Clear();
			warpBeats.Add(4);
			CreateJumper(6.0f, -1.5f, warpBeats, frombelow);
			CreateJumper(2.5f, -1.5f, warpBeats, frombelow);
			CreateJumper(-1.0f, -1.5f, warpBeats, frombelow);
			CreateJumper(-4.5f, -1.5f, warpBeats, frombelow);
			break;
		case 11:
			warpBeats.Clear();
			warpBeats.Add(4);
			CreateJumper(-6.0f, 1.5f, warpBeats, frombelow);
			CreateJumper(-2.5f, 1.5f, warpBeats, frombelow);
			CreateJumper(1.0f, 1.5f, warpBeats, frombelow);
			CreateJumper(4.5f, 1.5f, warpBeats, frombelow);
			break;
		case 12:
			warpBeats.Clear();
			warpBeats.Add(4);
			CreateJumper(6.0f, -1.5f, warpBeats, frombelow);
			CreateJumper(2.5f, -1.5f, warpBeats, frombelow);
			CreateJumper(-1.0f, -1.5f, warpBeats, frombelow);
			CreateJumper(-4.5f, -1.5f, warpBeats, frombelow);
			break;
		default:
			break;
		}
	}

	private void OnBeat (int beatIndex)
	{
		if (sequenceStarted) {
			// spawnId advances on every index-10 beat, including steps that spawn nothing, so the
			// gaps between waves are fixed.
			if (beatIndex == 10) {
				SpawnJumpers(spawnId);
				spawnId++;
			}
		}
	}

	void FixedUpdate () {
		if (sequenceStarted) {
			Vector3 newPos = SequenceParent.position;
			// Only y is copied from the player; SequenceParent keeps its own x and z.
			newPos.y = Globals.player.transform.position.y;
			SequenceParent.transform.position = newPos;
		}
	}


}
