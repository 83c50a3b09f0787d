/*
 * Plays, stops, mutes and fades every AudioSource on this object as one group. Start stores each
 * source's volume and pitch in lists with the same index order, and later volume and pitch changes
 * scale those stored values. Update drives fades through one volume fraction from 0 to 1. A death
 * while mirror mode is active stops all sources and blocks every later Play.
 */
using UnityEngine;
using System.Collections.Generic;


public class AudioSync : MonoBehaviour 
{
	public bool fadeOnMutes = true;

    public int addToAudioLayer = -1;

    public bool fadeInOnPlay = true;
	public float fadeInTime = 0;
	
	public float fadeOutTime = 0;

	public float overrideStartPitch = -1;

	public bool dontResetVolumeOnUmute = false;

	public bool dontStopOnMirrorDeath;

	bool isPlaying = false;

    bool fadingIn;
    bool fadingOut;

	bool playerKilledInMirror;

	List<float> startVolumes = new List<float>();
	List<float> startPitches = new List<float>();

    float currentVolumeFraction = 1;

	List<AudioSource> audioSources = new List<AudioSource>();

    // Use this for initialization
    void Start () 
	{
		Globals.player.GetComponent<MyCharacterController>().Killed += new MyCharacterController.PlayerKilledHandler(OnKilled);

		Globals.beatMaster.onBeatReset += new GlobalBeatMaster.OnBeatReset(OnBeatReset);
		Globals.beatMaster.onPitchSet += new GlobalBeatMaster.OnPitchSet(OnPitchSet);
		
		// Joins only the first music layer whose AudioSyncLayer has this beatLayer; -1 or lower
		// joins none this way.
		if(addToAudioLayer > -1)
		{
			foreach(GameObject listener in Globals.beatMaster.musicLayers)
            {
                AudioSyncLayer listenerObject = listener.GetComponent<AudioSyncLayer>();
                if(listenerObject && listenerObject.beatLayer == addToAudioLayer )
                {
                    listenerObject.AddAudioObject( this );
                    break;
                }

            }
		}

		foreach(AudioSource source in GetComponents<AudioSource>())
		{
			audioSources.Add(source);
		}

		int i = 0;
		foreach(AudioSource source in audioSources)
		{
			startVolumes.Add(source.volume);
			if( overrideStartPitch != -1 )
				source.pitch = overrideStartPitch;
			startPitches.Add(source.pitch);

			i++;
		}

	}

	void OnKilled()
	{
		if (dontStopOnMirrorDeath)
			return;

		if( MirrorModeManager.mirrorModeActive )
		{
			playerKilledInMirror = true;

			for( int i = 0; i < audioSources.Count; i++ )
			{
				AudioSource s = audioSources[i];

				s.Stop();
			}
		}
	}

	void OnPitchSet ( float pitch )
	{
		int i = 0;
		for( int j = 0; j < audioSources.Count; j++ )
		{
			AudioSource s = audioSources[j];

			// The global pitch multiplies each source's base pitch: a global 0.5 on a base of 1.2
			// gives 0.6.
			s.pitch = pitch * startPitches[i];

			i++;
		}
	}
	
	public void SetNewStartVolume ( float vol )
	{
		// This sets every stored base volume to the same value. It takes effect at the next
		// SetVolume call, not at once.
		for( int i = 0; i < startVolumes.Count; i++ )
		{
			startVolumes[i] = vol;
		}
	}

	public void Play ()
	{
		// Nothing in this class clears this flag, so after a mirror-mode death Play always returns
		// here.
		if( playerKilledInMirror )
			return;

		if( !isPlaying )
		{
			for( int i = 0; i < audioSources.Count; i++ )
			{
				AudioSource source = audioSources[i];

                if (!source.isPlaying)
				{
					source.Play();
				}
			}
			
			isPlaying = true;
			
			fadingOut = false;

			// A fade-in starts from silence. With no fade time, the sources keep their current
			// volume.
			if( fadeInTime > 0 && fadeInOnPlay )
			{
				// trigger fade in
				fadingIn = true;

				SetVolume(0);
				currentVolumeFraction = 0;
			}
		}
	}

	public void Stop ()
	{
		for( int i = 0; i < audioSources.Count; i++ )
		{
			AudioSource source = audioSources[i];
			
			source.Stop();

		}
			
		if (isPlaying)
			isPlaying = false;
	}
	
	public void Mute()
	{
		// With no fade-out time the sources mute at once. With one, the sources stay unmuted and
		// only fade to zero volume. If fadeOnMutes is false, nothing happens in that case.
		if( fadeOutTime <= 0 )
		{
			for( int i = 0; i < audioSources.Count; i++ )
			{
				AudioSource source = audioSources[i];
				
				source.mute = true;
			}
		}
		else if ( fadeOutTime > 0 && fadeOnMutes )
		{
			fadingIn = false;
			fadingOut = true;
		}
	}
	
	public void UnMute()
	{
		for( int i = 0; i < audioSources.Count; i++ )
		{
			AudioSource source = audioSources[i];
			
			source.mute = false;
			
		}
		// Mute is cleared first so the fade-in can be heard. dontResetVolumeOnUmute resumes from
		// the current fraction, for example 0.4 after a fade-out was cut short.
		if( fadeInTime > 0 && fadeOnMutes )
		{
			fadingIn = true;
			fadingOut = false;
			
			if (!dontResetVolumeOnUmute)
			{
				currentVolumeFraction = 0;
				
				SetVolume(0);
			}
		}
	}
	
	void SetVolume( float volumeFraction )
	{
		int j = 0;
		for( int i = 0; i < audioSources.Count; i++ )
		{
			audioSources[i].volume = startVolumes[j] * volumeFraction;
			
			j++;
		}
		
	}
	
	void UpdateFadeIn ()
	{
		if( fadingIn )
		{
			
			// With fadeInTime 2 the fraction rises by 0.5 per second, so a full fade from 0 takes
			// 2 seconds. Fade-in wins if both flags are set.
			float volumeIncreasePerSecond = 1 / fadeInTime;
			
			currentVolumeFraction = Mathf.Min( 1, currentVolumeFraction + volumeIncreasePerSecond * Time.deltaTime);
			
			SetVolume( currentVolumeFraction );			
			
			if( currentVolumeFraction >= 1 )
			{
				fadingIn = false;
			}
			
		}
		else if( fadingOut )
		{
			
			float volumeIncreasePerSecond = 1 / fadeOutTime;
			
			currentVolumeFraction = Mathf.Max( 0, currentVolumeFraction - volumeIncreasePerSecond * Time.deltaTime);
			
			SetVolume( currentVolumeFraction );			
			
			if( currentVolumeFraction <= 0 )
			{
				fadingOut = false;
			}
			
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateFadeIn();
	}

    void OnBeatReset ()
    {

    }
}
