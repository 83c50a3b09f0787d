/*
 * On a player death this component can scale its audio volume and unmute it. If its beat layer is
 * -1 or matches the active music layer, it also raises the downsample factor. Ending the death
 * sets the factor back to 1 and restores the start volume, and the finished hook mutes again.
 * Start records the volume before registering, so the saved value is the one set before any death.
 */
using UnityEngine;

public class AudioDeathDownSample : AudioDeathMod 
{
	public int beatLayer = -1;

	public float deathVolumeScale = 1.0f;
	private const float downsampleValue = 75.0f;
	
	public bool unmuteOnDeath = false;
	
	public float downSampleScale = 1.0f;
	
	public int downsample = 1;
	float startVolume;

	int t = 0;

	new void Start () 
	{
		startVolume = audio.volume;
		base.Start();
	}

	float GetStartVolume()
	{
		return startVolume;
	}

	public override void StartDeathMod ()
	{
		if (deathVolumeScale != 1.0)
			audio.volume = GetStartVolume() * deathVolumeScale;
		
		if( unmuteOnDeath )
			audio.mute = false;
		
		if( beatLayer == -1 || beatLayer == Globals.beatMaster.GetActiveMusicLayer().GetComponent<AudioSyncLayer>().beatLayer )
		{
			// With downSampleScale 1 this gives 1 + (int)75 = 76. A scale of 0 gives 1, the same
			// value EndDeathMod restores.
			downsample = 1 + (int)(downsampleValue * downSampleScale);
		}
	}
	
	public override void UpdateDeathMod (float fraction)
	{
		
	}
	
	public override void EndDeathMod ()
	{
		downsample = 1;
		
		
		if (deathVolumeScale != 1.0)
			audio.volume = GetStartVolume();
		
		
	}
	
	public override void EndDeathModFinished ()
	{
		if (unmuteOnDeath)
			audio.mute = true;
	}
	
	void NOLONGERUSED_test_OnAudioFilterRead( float[] data, int channels )
	{
		if (downsample > 1) {
			
			for( int i = 0; i < data.Length; i+= 2 )
			{
				data[i] = data[i/downsample*downsample];
				data[i+1] = data[i/downsample*downsample+1];
				
			}
			
		}
	}
	
	
	void  Update (){
		
	}
}
