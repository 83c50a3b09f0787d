/*
 * Runs a pooled enemy through three phases. It eases to a hover height, slides sideways on chosen
 * beats, then dashes vertically. The current phase is kept as a delegate that FixedUpdate calls
 * every physics step. InitializeJumper places the object and starts the entry phase. The global
 * beat callback then triggers a slide on each listed beat until all are used, and on beat 12
 * starts the attack, raising WarpEvent or AttackEvent. The object deactivates itself three seconds
 * into the attack or when the player respawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeatBeamer : MonoBehaviour {

	public delegate void WarpEventDelegate();
	public delegate void AttackEventDelegate();

	public bool debug;

	private delegate void MyState();
	private MyState myState;
	private float timer;
	private int warpCount;

	private Color startColor;

	private bool fromBelow;

	public WarpEventDelegate WarpEvent;
	public AttackEventDelegate AttackEvent;

	private List<int> warpBeatIDs;
	private float warpDist;
	private float xCoordAtWarpStart;

	public float startYCoord = 5.5f;
	public float hoverYCoord = 1.0f;
	public float hoverBelowYCoord = -5.0f;
	public float enterTime = 1.5f;
	public float warpTime = 1.0f;
	public float attackSpeed = 24.0f;

	// Use this for initialization
	void Start () {
		Globals.beatMaster.onBeat += OnBeat;
		MyCharacterController player = Globals.player.GetComponent<MyCharacterController>();
        player.Respawned += OnPlayerRespawned;
		this.startColor = this.renderer.material.color;
	}

	private void OnPlayerRespawned() {
		this.gameObject.active = false;
	}

	private void OnBeat (int beatIndex)
	{
		// Delegate equality compares target and method, so a freshly built delegate matches the
		// stored one exactly when that phase is current; beats are ignored once attacking.
		if (myState == new MyState(this.EnterSceneState) || myState == new MyState(this.WarpState)) {
			// Example with warp beats 2, 4 and 8: each of those beats warps, raising warpCount to
			// 3, and the following beat 12 attacks; with only beat 2, beat 12 attacks after one
			// warp.
			if (beatIndex == 12 && warpCount >= warpBeatIDs.Count) {
				Attack ();
			} else if (warpBeatIDs.Contains(beatIndex) && warpCount < warpBeatIDs.Count) {
				Warp ();
			}
		}
	}

	public void InitializeJumper (float startX, float warpDist, List<int> warpBeatIDs, bool fromBelow) {
		// fromBelow must be set before EnterScene, which reads it to choose the starting height.
		this.fromBelow = fromBelow;
		EnterScene (startX);
		this.warpBeatIDs = warpBeatIDs;
		this.warpDist = warpDist;
		warpCount = 0;
		timer = 0;
	}

	private void EnterScene (float startX) {
		Vector3 newPos = this.transform.localPosition;
		newPos.x = startX;
		if (!fromBelow) {
			newPos.y = startYCoord;
		} else {
			newPos.y = hoverBelowYCoord - 5.0f;
		}
		this.transform.localPosition = newPos;
		timer = 0;
		myState = new MyState(this.EnterSceneState);
	}
	
	private void EnterSceneState () {
		timer += Time.deltaTime;
		float alpha = Mathf.InverseLerp(0.0f, enterTime, timer);
		// Sine ease-in-out: alpha 0 gives 0, 0.5 gives 0.5 and 1 gives 1; InverseLerp clamps
		// alpha, so after enterTime the height rests at the hover value.
		float alphaSine = Mathf.Sin(-Mathf.PI * 0.5f + alpha * Mathf.PI);
		alphaSine++;
		alphaSine *= 0.5f;
		float startHoverHeight = hoverYCoord;
		float startStartHeight = startYCoord;
		if (fromBelow) {
			startStartHeight = hoverBelowYCoord - 5.0f;
			startHoverHeight = hoverBelowYCoord;
		}
		float newHeight = Mathf.Lerp(startStartHeight, startHoverHeight, alphaSine);
		Vector3 newPos = this.transform.localPosition;
		newPos.y = newHeight;
		this.transform.localPosition = newPos;
	}

	private void Warp () {
		timer = 0;
		myState = new MyState(this.WarpState);
		// Each warp slides warpDist from where the last one ended, so three warps of 1.33 move
		// about 4 units in total.
		this.xCoordAtWarpStart = this.transform.localPosition.x;
		warpCount++;
		WarpEvent();
	}

	private void WarpState () {
		timer += Time.deltaTime;
		float alpha = Mathf.InverseLerp(0.0f, warpTime, timer);
		float alphaSine = Mathf.Sin(-Mathf.PI * 0.5f + alpha * Mathf.PI);
		alphaSine++;
		alphaSine *= 0.5f;
		// Flashes white at the start of a warp and fades back to the original colour over
		// warpTime.
		this.renderer.material.color = Color.Lerp(Color.white, startColor, alpha);
		Vector3 newPos = this.transform.localPosition;
		newPos.x = xCoordAtWarpStart + alphaSine * warpDist;
		this.transform.localPosition = newPos;
	}

	private void Attack () {
		timer = 0;
		myState = new MyState(this.AttackState);
		this.renderer.material.color = Color.red;
		AttackEvent();
	}

	private void AttackState () {
		timer += Time.deltaTime;
		// Moves in world space at attackSpeed units per second, downward when entering from above
		// and upward from below.
		Vector3 newPos = this.transform.position;
		if (!fromBelow) {
			newPos.y -= attackSpeed * Time.deltaTime;
		} else {
			newPos.y += attackSpeed * Time.deltaTime;
		}
		this.transform.position = newPos;
		// Deactivating returns the object to the spawner's pool, where inactive objects are
		// reused.
		if (timer > 3) {
			this.gameObject.active = false;
		}
	}

	void FixedUpdate () {
		if (myState != null)
			myState();
	}
}
