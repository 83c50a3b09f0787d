/*
 * Keeps this sound object alive across scene loads. Once any level load has begun, it destroys
 * itself as soon as none of its child sources is playing at a volume above zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalsSounds : MonoBehaviour {

	List<AudioSource> sources;

	void Awake()
	{		
		DontDestroyOnLoad(gameObject);
		sources = new List<AudioSource>(GetComponentsInChildren<AudioSource>());
	}

	bool presentInNewLevel = false;

	void Update()
	{
		if(Application.isLoadingLevel){
			// The flag latches, so the check keeps running every frame after loading finishes.
			presentInNewLevel = true;
		}

		if(presentInNewLevel){
			bool anySourcePlaying = false;
			for (int i = 0; i < sources.Count; i++) {
				AudioSource s = sources[i];
				if(s.isPlaying && s.volume > 0)
					anySourcePlaying = true;
			}
			if(anySourcePlaying == false){
				Destroy(gameObject);
			}
		}
	}
}
