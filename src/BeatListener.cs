/*
 * Counts global beats on a repeating bar of beatLength steps. It raises onBeat when the step
 * equals the next entry of beatIds, the beat master reports this listener's layer, and the
 * listener is active. Global resets rewind both counters and raise onReset.
 */
using UnityEngine;
using System.Collections.Generic;


public class BeatListener : MonoBehaviour 
{
	public int beatLayer = -1;
	public int beatLength = 16;

	public List<int> beatIds;

	int index = 0;

	public bool loop = true;
	bool finished = false;
	
	protected int		beatCounter = -1;

	public bool startActive = true;
	bool isActive = true;

    public delegate void OnBeat();
    public delegate void OnReset();
    public event OnBeat onBeat;
    public event OnReset onReset;
	
	void Start () 
	{
		Globals.beatMaster.onBeatPriority += new GlobalBeatMaster.OnBeat(OnGlobalBeat);
		Globals.beatMaster.onBeatReset += new GlobalBeatMaster.OnBeatReset(OnGlobalBeatReset);

		if ( startActive )
			isActive = true;
		else
			isActive = false;
	}

	void OnDestroy ()
	{
		if ( Globals.beatMaster )
		{
			Globals.beatMaster.onBeatPriority -= new GlobalBeatMaster.OnBeat(OnGlobalBeat);
			Globals.beatMaster.onBeatReset -= new GlobalBeatMaster.OnBeatReset(OnGlobalBeatReset);
		}
	}

	void Awake ()
	{
	}

	public void ActivateListener ()
	{
		isActive = true;
	}

	public void DeActivateListener ()
	{
		isActive = false;
	}

	void OnGlobalBeatReset ()
	{
		beatCounter = -1;

		index = 0;

        if (onReset != null)
            onReset();
	}

	void OnGlobalBeat ( int beatID )
	{
		if( finished )
			return;

		if ( beatIds.Count == 0 )
			return;

			// The counter starts at -1, so the first beat is step 0; with beatLength 16 it runs
			// from 0 to 15 and then wraps.
			beatCounter++;
			
			if( beatCounter == beatLength )
			{
				beatCounter = 0;
			}

			// Entries are matched in list order, so beatIds should ascend within a bar: with [0,
			// 8], step 8 is checked only after step 0 has fired. An inactive listener still counts
			// steps but does not move on in the list.
			if( beatCounter == beatIds[index] && Globals.beatMaster.GetBeatLayer( beatLayer ) && isActive)
			{
                if (onBeat != null)
                    onBeat();

				index++;
				
				if( index >= beatIds.Count )
				{
					index = 0;
					if( !loop )
					{
						finished = true;
						return;
					}
				}
			}
	}

    void Update()
    {
    }
}
