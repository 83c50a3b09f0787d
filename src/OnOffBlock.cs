/*
 * Toggles its first child block on or off when a PlayerReflectionBullet hits it. Each toggle
 * flashes this object toward white and the child toward grey for half a second, and plays a sound
 * loaded from Resources when the main camera is near. A bullet is recorded on its first hit and
 * forgotten when it leaves the trigger, so one pass toggles once. Reset restores the starting
 * state and ignores toggles for 0.2 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnOffBlock : MonoBehaviour, IBulletReceiverTrigger {
	public bool startOn = true;
	
	GameObject block;
	AudioSource emitSound;
	
	bool blinkActive;
	float blinkTimer;
	const float colorFlashTime = 0.5f;
	Color startColor;
	Color blockStartColor;

	List<PlayerReflectionBullet> bulletsInsideTrigger = new List<PlayerReflectionBullet>();

	float resetTimer;

	public void Reset() {
		block.active = startOn;
		resetTimer = 0.2f;
	}

	void Start () {
		
		block = transform.GetChild(0).gameObject;
		
		GameObject emit = Instantiate(Resources.Load("Prefabs/Sounds/Blocks/OnOffBlock")) as GameObject;
		emit.transform.parent = transform;
		emitSound = emit.GetComponent<AudioSource>();
		emitSound.transform.position = transform.position;


		
		if(!startOn) {
			// With startOn false, the child's starting active state is flipped.
			block.active = !block.active; 
		}
		
		startColor = renderer.material.color;
		blockStartColor = transform.GetChild(0).renderer.material.color;

	}
	
	public void BulletHit(RaycastHit hitInfo, Bullet bullet) {
		PlayerReflectionBullet b = bullet as PlayerReflectionBullet;

		// The bullet is recorded even when BlockTrigger ignores it during the reset window, so it
		// cannot toggle until it exits and re-enters.
		if(!bulletsInsideTrigger.Contains(b)) {
			BlockTrigger(bullet as PlayerReflectionBullet);
			bulletsInsideTrigger.Add(b);
		}

	}

	void OnTriggerExit(Collider collider) {
		PlayerReflectionBullet b = collider.GetComponent<PlayerReflectionBullet>();
		
		if(b && bulletsInsideTrigger.Contains(b)) {
			bulletsInsideTrigger.Remove(b);
		}
	}



	void UpdateBlink() {
		blinkTimer = Mathf.Max(0, blinkTimer-Time.deltaTime);
		// The blend runs from 1 at the start of a flash (0.5 s left) to 0 when it ends; halfway
		// through, with 0.25 s left, it is 0.5.
		float i = Mathf.InverseLerp(0, colorFlashTime, blinkTimer);
		renderer.material.color = Color.Lerp(startColor, Color.white, i);
		transform.GetChild(0).renderer.material.color = Color.Lerp(blockStartColor, new Color(0.75f, 0.75f,0.75f), i);
		
		
		if(blinkTimer <= 0) {
			blinkActive = false;
		}
		
	}

	// Update is called once per frame
	void Update () {
		if(blinkActive) {
			UpdateBlink();
		}
	}

	void FixedUpdate() {
		
		resetTimer -= Time.deltaTime;
	}

	protected void BlockTrigger(PlayerReflectionBullet bullet) {
		// For 0.2 s after Reset, counted down in FixedUpdate, hits do not toggle the block.
		if(resetTimer > 0)
			return;

		block.active = !block.active;
		blinkTimer = colorFlashTime;
		blinkActive = true;

		float dist = (Camera.mainCamera.transform.position - transform.position).magnitude;
		// The sound plays only when the camera is within the source's maxDistance + 10 of the
		// block.
		if(dist < emitSound.maxDistance + 10)
			emitSound.Play();
	}
}
