using UnityEngine;

/// <summary>
/// Downsamples the audio passing through this object while the player is dead, then eases back to
/// normal along fadeBackCurve.
/// </summary>
public class GlobalAudioDeathDownSample : AudioDeathMod 
{
	public int beatLayer = -1;

	public float deathVolumeScale = 1.0f;
	private const float downsampleValue = 75.0f;
	
	public bool unmuteOnDeath = false;
	
	public float downSampleScale = 1.0f;
	
	public int downsample = 1;
	
	float startVolume;

	bool fadeBackToNormal = false;
	float fadeBackTimer = 0;
	public AnimationCurve fadeBackCurve;

	bool doStart = false;
	float startTimer = 0;

	int t = 0;

	new void Start () 
	{
		base.Start();
	}

	float GetStartVolume()
	{
		return startVolume;
	}

	public override void StartDeathMod ()
	{
			// A new death stops a fade-back still running from the last one.
			fadeBackToNormal = false;
			downsample = 1 + (int) (downsampleValue * downSampleScale);
	}
	
	public override void UpdateDeathMod (float fraction)
	{
		
	}
	
	public override void EndDeathMod ()
	{
		fadeBackToNormal = true;
		fadeBackTimer = 0;
	}
	
	public override void EndDeathModFinished ()
	{
	}
	
	void OnAudioFilterRead( float[] data, int channels )
	{
		if (downsample > 1)
        {
			
			// Assumes interleaved stereo, so samples are stepped in pairs whatever the channel
			// count.
			for( int i = 0; i < data.Length; i+= 2 )
			{
				// Holds the stereo pair at the start of each block of downsample samples (the start
				// rounded down to an even index, so left and right stay apart), which gives a
				// stepped, lower-rate sound.
				int blockStart = (i/downsample*downsample) & ~1;
				data[i] = data[blockStart];
				data[i+1] = data[blockStart+1];
				
			}

            // Mixes in the SendBuffer signal, and only while downsampled.
            SendBuffer.AddBuffer(data);
		}
	}
	
	
	void  Update ()
	{
		if( fadeBackToNormal )
		{
			fadeBackTimer += Time.deltaTime;

			// The curve maps seconds to a fraction of the full downsample; it should end near 0.
			float fadeFraction =  fadeBackCurve.Evaluate( fadeBackTimer );

			downsample = Mathf.Max( 1, 1 + (int) (downsampleValue * downSampleScale * fadeFraction) );
			
			// Reads the curve's last key, so the curve needs at least one key.
			if( fadeBackTimer >= fadeBackCurve.keys[ fadeBackCurve.keys.Length - 1].time )
			{
				// end
				downsample = 1;
				fadeBackToNormal =  false;
			}
		}
	}
}
