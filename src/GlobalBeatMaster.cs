/*
 * Drives a shared beat clock from the master music loop. After a start delay it plays the loop,
 * and each FixedUpdate measures how far playback advanced, firing a beat every 1/64 of the clip
 * with indices 0 to 15. For each beat, onBeatPriority subscribers run before onBeat subscribers.
 * It also tracks which beat layers were activated and which is current. It registers itself in
 * Globals during Awake, so other components can subscribe in their Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalBeatMaster : MonoBehaviour {

	const float barsPerLoop = 4;
	const float beatsPerBar = 4*4;
	
	public AudioSource masterLoop;
	public List<GameObject> musicLayers;
	
	int beatIndex = -1;

	float time;
	float old_looptime;
	
	float beatTimer;
	float highResBeatTimer;

	public delegate void OnBeat(int index); 
	public event OnBeat onBeat;
	public event OnBeat onBeatPriority;

	public delegate void OnHighResBeat(); 
	public event OnHighResBeat onHighResBeat;
	
	public delegate void OnBeatReset(); 
	public event OnBeatReset onBeatReset;

	public delegate void OnPitchSet(float pitch); 
	public event OnPitchSet onPitchSet;

	public delegate void GlobalBeatStarted(); 
	public event GlobalBeatStarted globalBeatStarted;

	public float startBeatTime = 1f;
	float startBeatTimer;
	
	bool beatStarted = false;
	
	void Awake()
	{
		Globals.beatMaster = this;
	}

	List<int> beatLayersActivated = new List<int>();

	// Use this for initialization
	void Start () {
		startBeatTimer = startBeatTime;
		// Beat interval is clip length / 4 / 16, e.g. a 32 s loop gives 0.5 s per beat.
		beatTimer = (masterLoop.clip.length / barsPerLoop) / beatsPerBar;
		// The high-resolution timer starts 0.02 s behind the beat timer.
		highResBeatTimer = ((masterLoop.clip.length / barsPerLoop) / beatsPerBar) + 0.02f;
	}

	public void SetStartBeatTimer(float time){
		startBeatTimer = time;
	}

	// Update is called once per frame
	void FixedUpdate ()
	{
		// Until the delay counted down in fixed steps runs out, nothing below runs and the loop
		// stays silent.
		if(beatStarted ==false)
		{
			startBeatTimer -= Time.fixedDeltaTime;
			if(startBeatTimer <= 0)
			{
				beatStarted = true;
				masterLoop.Play();
				if(globalBeatStarted!=null)
					globalBeatStarted();
			}
			else
				return;
		}
			
		float looptime = masterLoop.time;
		
		float loopDelta = looptime - old_looptime;
		
		// A negative delta means the loop wrapped, so adding the clip length gives the true
		// advance, e.g. 31.9 to 0.1 in a 32 s clip gives 0.2.
		if(loopDelta < 0)
		{
			loopDelta += masterLoop.clip.length;
		}

		time += loopDelta;

		// Accumulated music time keeps growing across loop wraps.
		Globals.musicTimeSinceLevelLoad = time;

		beatTimer -= loopDelta;
		
		if(beatTimer < 0)
		{		
			hit();

			// Adding the interval instead of resetting keeps the overshoot, so beats stay aligned
			// with the music.
			beatTimer += (masterLoop.clip.length / barsPerLoop) / beatsPerBar;
		}
		
		// This timer runs on frame time scaled by pitch, not on the loop's playback position.
		highResBeatTimer -= deltaTime;
		
		if(highResBeatTimer < 0)
		{
			if(onHighResBeat != null)
				onHighResBeat();
			
			highResBeatTimer += (masterLoop.clip.length / barsPerLoop) / beatsPerBar;
		}
		
		
		old_looptime = looptime;
	}
	
	public float deltaTime {
		get { return Time.deltaTime * masterLoop.pitch; }
	}
	
	public void SetPitch(float pitch){
		masterLoop.pitch = pitch;
		onPitchSet(pitch);
	}
	
	public void ResetGlobalBeat(){
		beatIndex = -1;
		// A slightly negative previous time keeps the first delta after the restart positive, so
		// it is not treated as a wrap.
		old_looptime = -0.1f;
		beatTimer = (masterLoop.clip.length / barsPerLoop) / beatsPerBar;
		highResBeatTimer = ((masterLoop.clip.length / barsPerLoop) / beatsPerBar) + 0.02f;
		masterLoop.Stop();
		masterLoop.Play();
		onBeatReset();
	}

	void hit()
	{		
		beatIndex++;
		
		// Index wraps after 15 back to 0; the first hit yields 0 because it starts at -1.
		if(beatIndex > beatsPerBar - 1)
		{
			beatIndex = 0;
		}

		if(onBeatPriority != null)
			onBeatPriority(beatIndex);
		if(onBeat != null)
			onBeat(beatIndex);
	}

	public delegate void NewLayerSetEvent(int index);
	public event NewLayerSetEvent newLayerSet;
	int currentBeatLayer;
	public void ActivateBeatLayer(int index){
		if(!beatLayersActivated.Contains(index))
			beatLayersActivated.Add(index);
		currentBeatLayer = index;
		if(newLayerSet != null){
			newLayerSet(currentBeatLayer);
		}
	}
	public void DeactivateBeatLayer(int index){
		beatLayersActivated.Remove(index);
	}
	public void DeactivateALLBeatLayers(){
		beatLayersActivated.Clear();
	}
	
	public bool GetBeatLayer(int index){
		// Layer -1 counts as always active.
		if(index == -1) return true;
		return beatLayersActivated.Contains(index);
	}

	public int GetCurrentBeatLayer(){
		return currentBeatLayer;
	}

	public GameObject GetActiveMusicLayer(){ 
		// currentBeatLayer must be a valid index into musicLayers.
		return musicLayers[currentBeatLayer];
	}

	float timeSinceLevelLoad;
}
