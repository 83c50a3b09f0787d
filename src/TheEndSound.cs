/*
 * Keeps an end sound alive across a scene load, because it detaches itself and survives the load,
 * then destroys itself once a different level is loaded and its audio has stopped. The static
 * endAudio lets other code stop it or check whether it is playing.
 */
using UnityEngine;

public class TheEndSound : MonoBehaviour
{
	private static AudioSource endAudio;
	private int levelID;
	private bool isPlaying;
	private bool levelHasLoaded;

	void Start()
	{
		transform.parent = null;
		DontDestroyOnLoad(gameObject);

		levelID = Application.loadedLevel;

		endAudio = this.audio;
	}
	
	public static void StopEndSound()
	{
		if(endAudio)
		{
			endAudio.Stop();
		}
	}

	public static bool EndSoundPlaying()
	{
		if(endAudio && endAudio.isPlaying)
		{
			return true; 
		}

		return false;
	}
	void Update ()
	{

		if(Application.loadedLevel != levelID)
		{
			levelHasLoaded =  true;
		}

		if(levelHasLoaded && !this.audio.isPlaying)
		{
			Destroy(gameObject);
		}


	}
	
}
