/*
 * Marks a position that a SharedSound hears. On Start it registers this object with every
 * SharedSound under the music layers node whose name matches. The active flag lets those sounds
 * skip it without unregistering it.
 */
using UnityEngine;

public class SharedSoundEmitter : MonoBehaviour 
{

	public string globalSoundName;

	bool emitterIsActive = true;

	void Start () 
	{
		SharedSound[] comps = Globals.Instance().musicLayersNode.GetComponentsInChildren<SharedSound>();

		foreach(SharedSound sound in comps)
		{
			if( sound.globalSoundName == globalSoundName )
			{
				sound.AddSoundEmitterObject( this.gameObject );
			}
		}
	}

	public void SetEmitterActive ( bool b )
	{
		emitterIsActive = b;
	}

	public bool GetEmitterActive ()
	{
		return emitterIsActive;
	}
	
	void Update () 
	{
	
	}
}
