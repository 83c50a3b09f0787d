/*
 * Groups AudioSync components and forwards play, stop, mute and unmute to each of them. The group
 * is every AudioSync in this object's children, plus any that add themselves by beat layer. If
 * stopOnDifferentLayer is set, the group stops whenever the beat master switches to a different
 * layer index.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioSyncLayer : MonoBehaviour 
{
    public bool stopOnDifferentLayer = false;
    public int beatLayer = -1;

    List<AudioSync> audioObjects = new List<AudioSync>();

    /// <summary>
    /// This returns the live list, so a caller that changes it changes this layer's group.
    /// </summary>
    public List<AudioSync> GetAudioSyncSources ()
    {
        return audioObjects;
    }

    public void AddAudioObject ( AudioSync sync )
    {
        audioObjects.Add(sync);
    }

    public void Play ()
    {
        foreach(AudioSync obj in audioObjects)
        {
            obj.Play();
        }
    }

    public void Stop ()
    {
        foreach (AudioSync obj in audioObjects)
        {
            obj.Stop();
        }
    }

	public void Mute ()
    {
		foreach (AudioSync obj in audioObjects)
        {
            obj.Mute();
        }
    }

	public void UnMute ()
    {
		foreach (AudioSync obj in audioObjects)
        {
            obj.UnMute();
        }
    }

	void FixedUpdate () 
	{
	
	}

    void NewLayerSet(int index)
    {
        if (index != beatLayer && stopOnDifferentLayer)
        {
            Stop();
        }
    }

	// Use this for initialization
	void Start () 
	{
        foreach (AudioSync obj in this.GetComponentsInChildren<AudioSync>())
        {
            audioObjects.Add(obj);
        }
        Globals.beatMaster.newLayerSet += new GlobalBeatMaster.NewLayerSetEvent(NewLayerSet);
    }
}
