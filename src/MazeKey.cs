/*
 * Shows the key at its start position or parks it 15 units higher on beats. It also makes blocks
 * solid one at a time in a loop. An enable beat only sets a flag, and the next Update runs
 * EnableBlock. That shows the current block, makes its colliders solid, remembers it as
 * previousIndex, advances the index with wraparound and replays the spawn sound. A disable beat
 * hides that remembered block and turns its colliders back into triggers. An outline-enable beat
 * sets deactiveThisTurn while the key is collected or in use, and that flag stops both block
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeKey : MonoBehaviour {

	public Key key;

	public List<Transform> blocks;
	public List<Transform> outlines;

	public AudioSource spawnBlock;

	public BeatListener showKeyBeat;
	public BeatListener hideKeyBeat;

	public BeatListener enableBlockBeat;
	public BeatListener disableBlockBeat;

	public BeatListener enableOutline;
	public BeatListener disableOutline;

	void Start () {

		startPos = key.transform.position;

		showKeyBeat.onBeat += ShowKey;
		hideKeyBeat.onBeat += HideKey;

		enableBlockBeat.onBeat += OnEnableBlock;
		disableBlockBeat.onBeat += OnDisableBlock;

		// The outline listeners are optional, and the Unity object truth test skips them when they
		// are unassigned.
		if (enableOutline) {
			enableOutline.onBeat += OnEnableOutline;
		}

		if (disableOutline) {
			disableOutline.onBeat += OnDisableOutline;
		}

		// All outlines start inactive.
		foreach (Transform trans in outlines) {
			trans.gameObject.SetActive(false);
		}

	}

	void ShowKey() {

		if (!key.IsKeyCollected() && !key.IsKeyInUse()) {
			key.transform.position = startPos;
		}
	}

	void HideKey() {

		if (!key.IsKeyCollected() && !key.IsKeyInUse()) {
			key.transform.position = startPos + Vector3.up * 15.0f;
		}
	}

	bool invokeEnableBlockNextFrame;

	void OnEnableBlock() {
		// EnableBlock runs from Update rather than inside the beat callback.
		invokeEnableBlockNextFrame = true;
	}

	void EnableBlock() {

		if (deactiveThisTurn) {
			return;
		}

		foreach (Renderer r in blocks[index].GetComponentsInChildren<Renderer>()) {
			r.enabled = true;
		}

		foreach (Collider c in blocks[index].GetComponentsInChildren<Collider>()) {
			c.isTrigger = false;
		}

		// The disable beat uses previousIndex because index has already moved on. With 3 blocks
		// and index 2, block 2 is enabled, previousIndex becomes 2 and index wraps to 0.
		previousIndex = index;
		index ++;
		if (index >= blocks.Count) {
			index = 0;
		}

		spawnBlock.Stop();
		spawnBlock.Play();
	}

	void OnDisableBlock() {

		if (deactiveThisTurn) {
			return;
		}

		foreach (Renderer r in blocks[previousIndex].GetComponentsInChildren<Renderer>()) {
			r.enabled = false;
		}

		foreach (Collider c in blocks[previousIndex].GetComponentsInChildren<Collider>()) {
			c.isTrigger = true;
		}
	}

	int previousIndex;
	int index;


	int previousOutlineIndex;
	int outlineIndex;

	Vector3 startPos;

	void OnEnableOutline() {
		deactiveThisTurn = false;

		// The key check is made only when outlineIndex is 0.
		if (outlineIndex == 0) {

			if (key.IsKeyCollected() || key.IsKeyInUse()) {
				deactiveThisTurn = true;
			}
		}

		if (deactiveThisTurn) {
			return;
		}
	}
	
	void OnDisableOutline() {

		if (deactiveThisTurn) {
			return;
		}
	}

	bool deactiveThisTurn;

	void Update () {
		if (invokeEnableBlockNextFrame) {
			EnableBlock();
			invokeEnableBlockNextFrame = false;
		}
	}
}
