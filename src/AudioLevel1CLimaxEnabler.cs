/*
 * Unmutes the climax AudioSync on a beat from the sibling BeatListener, but only while the
 * player's controller is inside this trigger, and only once. Trigger enters and exits keep a
 * count, so the player counts as inside while any of its colliders overlaps.
 */
using UnityEngine;

public class AudioLevel1CLimaxEnabler : MonoBehaviour 
{
	public AudioSync climaxSound;

	bool soundHasBenStarted = false;
	int boyProbesCount = 0;

	void Start () 
	{
		GetComponent<BeatListener>().onBeat += new BeatListener.OnBeat(OnBeatMethod);
	}

	void OnBeatMethod()
	{
		if( boyProbesCount > 0 && !soundHasBenStarted )
		{
			EnableAudio();
		}
	}

	void EnableAudio ()
	{
		climaxSound.UnMute();

		soundHasBenStarted = true;
	}

	bool IsCorrectProbe ( Collider coll)
	{
		if( coll.attachedRigidbody != null && coll.attachedRigidbody.GetComponent<MyCharacterController>() == Globals.player.GetComponent<MyCharacterController>())
			return true;

		return false;
	}

	void OnTriggerEnter ( Collider coll ) {
		if( IsCorrectProbe( coll) )
			boyProbesCount++;
	}

	void OnTriggerExit ( Collider coll ) {
		if( IsCorrectProbe( coll) )
			boyProbesCount--;
	}
}
