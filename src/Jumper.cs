/*
 * Hops this object back and forth between two target objects, one hop per beat from its
 * BeatListener, and squashes and stretches its scale while hopping. Awake can also spawn a
 * graphics object beside it that shares its beat layer. On reset it snaps to one target or the
 * other, depending on how the active music layer's beat layer compares with its own. Outside a hop
 * it is pinned to its current target every physics step.
 */
using UnityEngine;

public class Jumper : MonoBehaviour
{
	public GameObject gfxPrefab;
	public GameObject jumpTarget1, jumpTarget2;

	public AudioSource jumpSound1, jumpSound2;

	public float speed = 12;

	private float stretchValue;
	private GameObject currentTarget;

	private bool jumpActive = false;

	void Awake ()
	{
		if (gfxPrefab) {
			GameObject wallGfx = GameObject.Instantiate (gfxPrefab) as GameObject;
			wallGfx.transform.parent = this.transform.parent;
			Vector3 newRot = this.transform.rotation.eulerAngles;
			wallGfx.transform.rotation = Quaternion.Euler (newRot);
			Vector3 gfxPos = Vector3.zero;
			// The graphics sit 4.5 right of and 2 above this object in the shared parent's space;
			// world z is then forced to -1 after the local placement.
			gfxPos.x = this.transform.localPosition.x + 4.5f;
			gfxPos.y = this.transform.localPosition.y + 2;
			gfxPos.z = -0.25f;
			wallGfx.transform.localPosition = gfxPos;
			gfxPos = wallGfx.transform.position;
			gfxPos.z = -1.0f;
			wallGfx.transform.position = gfxPos;
			wallGfx.GetComponent<BeatListener> ().beatLayer = GetComponent<BeatListener> ().beatLayer;
		}
	}

	// Use this for initialization
	void Start ()
	{
		currentTarget = jumpTarget1;
		renderer.enabled = false;
		BeatListener listener = GetComponent<BeatListener> ();
		if (listener) {
			listener.onBeat += OnBeat;
			listener.onReset += OnReset;
		}
	}

	private void OnReset ()
	{
		// If the active music layer is below this listener's layer it resets to the first target,
		// otherwise to the second.
		if (Globals.beatMaster.GetActiveMusicLayer ().GetComponent<AudioSyncLayer> ().beatLayer < GetComponent<BeatListener> ().beatLayer) {
			currentTarget = jumpTarget1;
			renderer.enabled = false;
			transform.position = currentTarget.transform.position;
		} else {
			currentTarget = jumpTarget2;
			renderer.enabled = false;
			transform.position = currentTarget.transform.position;
		}
	}

	private void OnBeat ()
	{
		Jump ();
	}

	private void PlaySound(AudioSource source)
	{
		float dist = (Globals.player.transform.position - this.transform.position).magnitude;
		// Sounds play only within 30 units of the player.
		if (dist < 30.0f)
			source.Play();
	}

	/// <summary>
	/// Toggles the target; leaving the first target plays jumpSound1 and leaving the second plays
	/// jumpSound2. The stretch restarts from 0 for each hop.
	/// </summary>
	public void Jump ()
	{
		if (currentTarget == jumpTarget1) {
			currentTarget = jumpTarget2;
			if (jumpSound1)
				PlaySound(jumpSound1);
		} else {
			currentTarget = jumpTarget1;
			if (jumpSound2)
				PlaySound(jumpSound2);
		}
		jumpActive = true;
		stretchValue = 0.0f;
	}

	private void UpdateJump ()
	{
		Vector3 wantedGoalDirection = currentTarget.transform.position - this.transform.position;
		float dist = wantedGoalDirection.magnitude;
		// Uses the beat master's delta time rather than Unity's frame time.
		float moveDist = speed * Globals.beatMaster.deltaTime;
		bool jumpEnded = false;
		// Clamps the step to the remaining distance so the hop lands exactly and ends. For
		// example, at speed 12 and a delta of 0.02 the step is 0.24; with 0.1 left, it moves 0.1
		// and stops.
		if (moveDist > dist) {
			moveDist = dist;
			jumpEnded = true;
		}
		Vector3 wantedPos = transform.position;
		wantedPos += wantedGoalDirection.normalized * moveDist;
		transform.position = wantedPos;
		if (jumpEnded) {
			jumpActive = false;
		}
	}

	private void UpdateStretch ()
	{
		if (jumpActive) {
			// Stretch rises at 5 per second, reaching full in 0.2 seconds, and relaxes at 7.5 per
			// second, about 0.13 seconds.
			stretchValue = Mathf.Min (1.0f, stretchValue + Globals.beatMaster.deltaTime * 5.0f);
		} else {
			stretchValue = Mathf.Max (0.0f, stretchValue - Globals.beatMaster.deltaTime * 7.5f);
		}
		// Stretch 0 gives scale (1.55, 1.25, 1); stretch 1 gives (0.8, 2.75, 1): narrower and
		// taller in mid-hop.
		this.transform.localScale = new Vector3 (1.55f - 0.5f * stretchValue * 1.5f, 1.25f + stretchValue * 1.5f, 1);
	}

	void FixedUpdate ()
	{
		if (jumpActive)
			UpdateJump ();
		else {
			this.transform.position = currentTarget.transform.position;
		}
		UpdateStretch ();
	}
}
