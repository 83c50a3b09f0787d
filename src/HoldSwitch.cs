/*
 * Captures a player reflection bullet that hits it. The ball is parked 0.4 units along -z from the
 * switch, told it is held here, and optionally hidden, and every PlayMaker FSM on this object gets
 * _HoldSwitchHit. ReleaseBall or ReleaseBullet undoes this and sends _HoldSwitchRelease.
 */
using UnityEngine;

public class HoldSwitch : MonoBehaviour, IBulletReceiver, IBulletHolder {


	bool holding = false;
	GameObject ballHeld;
	
	Color onColor;
	Color offColor;
	
	public bool hideBallWhenHit = false;
	
	void Start() {
		offColor = renderer.material.color;
		// On color is a quarter of the way from the start color to white.
		onColor = Color.Lerp(offColor, Color.white, 0.25f);
	}
	
	void Update () {
	}
	
	void TurnOn(Bullet bullet) {		
		holding = true;
		ballHeld = bullet.gameObject;
		renderer.material.color = onColor;
		
		foreach (PlayMakerFSM fsm in gameObject.GetComponents<PlayMakerFSM>()) {
			fsm.Fsm.Event("_HoldSwitchHit");
		}
	
		bullet.gameObject.transform.position = transform.position+Vector3.back*0.4f;
		
		bullet.GetComponent<PlayerReflectionBullet>().HoldBullet(this);
		
		if (hideBallWhenHit) {
			foreach(Renderer r in bullet.GetComponentsInChildren<Renderer>()) {
				r.enabled = false;
			}
			foreach(Light r in bullet.GetComponentsInChildren<Light>()) {
				r.enabled = false;
			}			
		}
	}
	
	public void ReleaseBall() {
		if (hideBallWhenHit) {
			foreach(Renderer r in ballHeld.GetComponentsInChildren<Renderer>()) {
				r.enabled = true;
			}
			foreach(Light r in ballHeld.GetComponentsInChildren<Light>()) {
				r.enabled = true;
			}
		}
		
		holding = false;
		ballHeld = null;
		renderer.material.color = offColor;
		
		foreach (PlayMakerFSM fsm in gameObject.GetComponents<PlayMakerFSM>()) {
			fsm.Fsm.Event("_HoldSwitchRelease");
		}
	}
	
	public void ReleaseBullet() {
		ReleaseBall();	
	}
	
	public void BulletHit(RaycastHit hitInfo, Bullet bullet) {
		// Hits while a ball is held are ignored, so only one ball is captured at a time.
		if (holding) {
			return;	
		}
		
		TurnOn(bullet);
	}
}
