/*
 * Deactivates the chosen object each time the sibling BeatListener raises onBeat.
 */
using UnityEngine;

public class OnBeatDisable : MonoBehaviour 
{
	public GameObject gameObjectToDisable;

	// Use this for initialization
	void Start () 
	{
		this.GetComponent<BeatListener>().onBeat += new BeatListener.OnBeat(OnBeat);
	}

	void OnBeat ()
    {
            gameObjectToDisable.SetActive( false);
    }
 }
