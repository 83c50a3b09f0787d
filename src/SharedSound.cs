/*
 * Drives one audio source from many registered emitters. Each frame it sets volume and stereo pan
 * from the active emitters' distances to the camera and their x offsets from it. The sides are
 * swapped when the camera is mirrored.
 */
using UnityEngine;
using System.Collections.Generic;

public class SharedSound : MonoBehaviour 
{
	public string globalSoundName = "name";
	List<SharedSoundEmitter> objects = new List<SharedSoundEmitter>();

	float startVolume;

	public float panWidth = 10;
	
	public float minDistance = 10; // start fading at this dist
	public float maxDistance = 50; // be silent at this dist

	public bool dontUpdateWhenDead = true;

	void Start () 
	{
		startVolume = audio.volume;
	}

	public void AddSoundEmitterObject ( GameObject soundObject )
	{
		objects.Add( soundObject.GetComponent<SharedSoundEmitter>() );
	}
	
	void Update () 
	{
		if (dontUpdateWhenDead && Globals.player.GetComponent<MyCharacterController>().IsDead())
			return;

		// we're always listening from the camera
		
		Vector3 listeningSource = Globals.Camera.transform.position;
		listeningSource.z = 0; // must set z to 0
		
		float volume = 0;

		float leftVolume = 0;

		float rightVolume = 0;

		for( int i = 0; i < objects.Count; i++ )
		{
			SharedSoundEmitter emitter = objects[i];

			if( !emitter.GetEmitterActive() )
				continue;
		
			float distFromCamera = (listeningSource - emitter.transform.position).magnitude;
			
			// Volume is full at minDistance or closer and silent at maxDistance or beyond; with 10
			// and 50, an emitter 30 away gives 0.5.
			float thisVolume = Mathf.InverseLerp( maxDistance, minDistance, distFromCamera );
			
			if( thisVolume > 0 )
			{
				// Each side keeps the loudest emitter's level. An emitter panWidth or more to the
				// right gives full right and no left, and one at the camera's x gives both sides
				// full.
				rightVolume = Mathf.Max( rightVolume, Mathf.InverseLerp( listeningSource.x - panWidth, listeningSource.x, emitter.transform.position.x ) * thisVolume ) ;
				leftVolume = Mathf.Max( leftVolume, Mathf.InverseLerp( listeningSource.x + panWidth, listeningSource.x, emitter.transform.position.x ) * thisVolume ) ;
			}
			
			volume += thisVolume;
		}
		
		if( volume > 1 )
			volume = 1;

		if( rightVolume > 1 )
			rightVolume = 1;

		if( leftVolume > 1 )
			leftVolume = 1;
		



		// mirrored camera checks
		if( Globals.Camera.GetComponent<CameraScript>().IsCameraMirrored() )
		{
			// swap
			float temp = rightVolume;
			rightVolume = leftVolume;
			leftVolume = temp;
		}
	

		
		// The side difference is mapped to -1..1 against the louder side: right 1 and left 0.5
		// give pan 0.75 and audio.pan 0.5.
		float pan = Mathf.InverseLerp( -Mathf.Max(rightVolume,leftVolume), Mathf.Max(rightVolume,leftVolume), rightVolume - leftVolume);
		audio.pan = -1 + 2 * pan;
	
		
		audio.volume = Mathf.Max(leftVolume,rightVolume) * startVolume;


	}
}
