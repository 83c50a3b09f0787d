/*
 * Drives a row of child blocks through a three-beat cycle. The first beat starts lighting the
 * children one after another, the second fades their materials toward black as a warning, and the
 * third fires every block and returns to off. Awake adds a BeatBlock to every child. A sequence
 * marked as material master also copies each child's material into a static list. Every sequence's
 * Start then assigns materials from that list by child index, so sequences share materials by
 * child position. Termination, whether called or triggered by the configured beat layer, stops all
 * further state changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeatBlockSequence : MonoBehaviour {

	enum MyState {
		off,
		started,
		warning
	};
	
	public float timePerBlock = 0.1f;
	public Material offMaterial;
	public Material killMaterial;
	public GameObject outlinePrefab; 
	public bool isMaterialMaster = false;
	
	/// <summary>
	/// Beat layer that ends the sequence when it fires; -1 means no such layer.
	/// </summary>
	public int terminateLayer = -1;
	
	private List<BeatBlock> beatBlocks = new List<BeatBlock>();

	private float timer;	 
	private int nextBlockIndex = 0;
	private float swapOutTimer;
	
	private MyState myState = MyState.off;
	
	/// <summary>
	/// Shared by all sequences and filled only by a master's Awake, so a non-master's Start needs a
	/// master with at least as many children to index into.
	/// </summary>
	static private List<Material> masterMaterials = null;
	
	private bool terminated = false;
	
	void Awake() {
		if (isMaterialMaster) {
			masterMaterials = new List<Material>();
			
			for (int i=0; i<transform.GetChildCount(); i++) {
				GameObject gameObj = transform.GetChild(i).gameObject;
				BeatBlock step = gameObj.AddComponent<BeatBlock>();
				Material mat = new Material(step.renderer.sharedMaterial);
				mat.name = "Sequence"+i;
				
				masterMaterials.Add(mat);
			}
		}
		else {
			for (int i=0; i<transform.GetChildCount(); i++) {
				GameObject gameObj = transform.GetChild(i).gameObject;
				BeatBlock step = gameObj.AddComponent<BeatBlock>();
				step.DisableColorUpdates();
			}
		}		
	}
	
	// Use this for initialization
	void Start () {
		
		for (int i=0; i<transform.GetChildCount(); i++) {
			GameObject gameObj = transform.GetChild(i).gameObject;
			BeatBlock step;
			
			if (isMaterialMaster) {
				step = gameObj.GetComponent<BeatBlock>();
			}
			else {
				// Non-master children got their BeatBlock in Awake already.
				step = gameObj.GetComponent<BeatBlock>();
				step.DisableColorUpdates();				
			}
			
			beatBlocks.Add(step);
			
			step.startEnabled = false;
			step.outlinePrefab = outlinePrefab;			
			step.renderer.sharedMaterial = masterMaterials[i];
			
			if (isMaterialMaster) {
				// Only the master registers the shared materials, so each one is registered once.
				Globals.colorChangeSystem.AddDeathUpdateMaterial(masterMaterials[i]);			
			}
		}
		
		Globals.beatMaster.onBeatReset += OnBeatReset;
		
		BeatListener bl = GetComponent<BeatListener>();
		
		if (bl) {
			bl.onBeat += OnBeat;	
		}
	}
	
	public List<BeatBlock> GetBeatBlocks() {
		return beatBlocks;
	}
	
	void OnBeatReset() {
		ForceTurnOff();		
	}
	
	public void ForceTurnOff() {
		if (terminated) {
			return;	
		}
		
		if (myState != MyState.off) {
			foreach(BeatBlock step in beatBlocks) {
				step.DisableBlock();
			}
			
			myState = MyState.off;	
			nextBlockIndex = 0;
		}
	}
	
	public void Terminate() {
		terminated = true;	
	}
	
	void FixedUpdate() {
		if (terminated) {
			return;
		}
		
		if (terminateLayer != -1 && Globals.beatMaster.GetBeatLayer(terminateLayer)) {
			terminated = true;
			GetComponent<SharedSoundEmitter>().SetEmitterActive(false);
			return;
		}
		
		if (myState == MyState.started) {
			timer -= Time.fixedDeltaTime;
			// Fires the next block whenever the countdown drops below zero and reloads it with
			// timePerBlock, so blocks light about timePerBlock apart until the last one.
			if (nextBlockIndex < beatBlocks.Count && timer < 0) {
				timer = timePerBlock;
								
				if (nextBlockIndex < beatBlocks.Count) {
					beatBlocks[nextBlockIndex].OnBeat();
					
					nextBlockIndex++;					
				}
			}			
		}
		else if (myState == MyState.warning) {
			// Timer falls from 0.8 at 2.4 per second, so colorVal, which equals 1 - timer, runs
			// from 0.2 to 1 in about a third of a second and darkens the block color fully to
			// black.
			timer -= Time.deltaTime * 2.4f;
			float colorVal = Mathf.InverseLerp(1, 0, timer);

			if (isMaterialMaster) {
				foreach(Material mat in masterMaterials) {
					mat.color = Color.Lerp(Globals.colorChangeSystem.GetCurrentBlockColor(), Color.black, colorVal);
				}
			}
		}
	}
	
	public void ForceStart() {
		if (terminated) {
			return;	
		}
		
		myState = MyState.started;	
	}
	
	public void ForceWarning() {
		if (terminated) {
			return;	
		}
		
		if (myState != MyState.warning) {
			myState = MyState.warning;
			timer = 0.8f;
		}
	}
	
	void OnBeat() {
		if (!gameObject.active || terminated) {
			return;	
		}
		
		if (myState == MyState.off) {
			myState = MyState.started;	
		}
		else if (myState == MyState.started) {
			myState = MyState.warning;
			timer = 0.8f;
		}
		else {
			myState = MyState.off;
			foreach(BeatBlock step in beatBlocks) {
				step.OnBeat();
			}
			
			nextBlockIndex = 0;
		}
	}

}
