/*
 * Replays a cue on the pre-jump beat. On the jump beat it replays the jump sound and launches the
 * player upward.
 */
using UnityEngine;

public class MusicDoubleJump : MonoBehaviour {

	public BeatListener preJumpBeat;
	public BeatListener jumpBeat;
	public BeatListener terminateBeat;

	public AudioSync preJumpSound;
	public AudioSync jumpSound;

	public float jumpVelocity = 5.0f;

	void Start () {
		jumpBeat.onBeat += DoJump;
		preJumpBeat.onBeat += PreJump;
	}

	void PreJump() {
		preJumpSound.Stop();
		preJumpSound.Play();
	}

	void DoJump () {
		jumpSound.Stop();
		jumpSound.Play();
		Vector2 velocity = Globals.player.GetComponent<MyCharacterController>().GetVelocity();
		// Rising speed is halved and any other speed cut to a tenth before jumpVelocity is added.
		// For example, y = -4 becomes -0.4 + 5 = 4.6.
		if (velocity.y > 0.0f) {
			velocity.y *= 0.5f;
		} else {
			velocity.y *= 0.1f;
		}
		Globals.player.GetComponent<MyCharacterController>().SetVelocity(velocity + Vector2.up * jumpVelocity);
	}
	
	void Update () {
	}
}
