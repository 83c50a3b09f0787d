/*
 * Base class for audio effects driven by player death. Each subclass registers itself with the
 * global death handler in Start and implements start, update, end and end-finished hooks.
 * AudioDeathMute mutes its source on death and unmutes it when the end finishes.
 */
using UnityEngine;

public abstract class AudioDeathMod : MonoBehaviour
{
	public abstract void StartDeathMod ();

	public abstract void UpdateDeathMod (float fraction);

	public abstract void EndDeathMod ();

	public abstract void EndDeathModFinished ();

	public void Start ()
	{
		Globals.death.AddDeathMod( this );
	}
}

public class AudioDeathMute : AudioDeathMod 
{

	/// <summary>
	/// This hides the base Start with new, so it has to call base.Start or the component never
	/// registers for death events.
	/// </summary>
	new void Start () 
	{
		base.Start();
	}

	void  Update (){

	}

	public override void StartDeathMod ()
	{
		audio.mute = true;
	}

	public override void UpdateDeathMod (float fraction)
	{

	}

	public override void EndDeathMod ()
	{

	}

	public override void EndDeathModFinished ()
	{
		audio.mute = false;
	}
}
