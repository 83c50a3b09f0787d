/*
 * A bullet trigger switches on the first child block for 0.6 seconds and plays the emitter sound,
 * and FixedUpdate counts the time down and hides the block again. Each trigger restarts the full
 * 0.6 seconds.
 */
using UnityEngine;

public class BlockEmitter : TriggerBlock {

	const float enabledTime = 0.6f;	
	float enabledTimer;
	
	GameObject block;
	AudioSource emitSound;
	
	// Use this for initialization
	void Start () {		
		block = transform.GetChild(0).gameObject;
		// Hidden until the first trigger.
		block.active = false;
		
		GameObject soundObj = Instantiate(Resources.Load("Prefabs/Sounds/Blocks/EmitterBlock")) as GameObject;
		soundObj.transform.parent = transform;
		emitSound = soundObj.GetComponent<AudioSource>();
		emitSound.transform.position = transform.position;
	}
	
	protected override void BlockTrigger(PlayerReflectionBullet bullet) {
		EnableBlock();
	}
	
	void EnableBlock() {
		block.active = true;
		enabledTimer = enabledTime;
		emitSound.Play();
	}
	
	void DisableBlock() {
		block.active = false;	
	}
	
	protected override void FixedUpdate () {
		base.FixedUpdate();
		
		if (block.active) {
			enabledTimer -= Time.deltaTime;
			
			if (block.active && enabledTimer <= 0.0f) {
				DisableBlock();
			}
		}
	}
}
