/*
 * Works like BeatListener, but on a matching beat it sends a named event, "_OnBeat" by default, to
 * every PlayMaker FSM on this object. The beat must fall on the next step in beatIds and the beat
 * master must report this layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BeatListenerFSM : MonoBehaviour
{
    int beatCounter = -1;
    public int beatLayer = -1;
    public int beatLength = 16;
    public List<int> beatIds;
    int index = 0;
    public bool loop = true;
    bool finished = false;
    public string eventName = "_OnBeat";

    void Start()
    {
        Globals.beatMaster.onBeatPriority += new GlobalBeatMaster.OnBeat(OnGlobalBeat);
        Globals.beatMaster.onBeatReset += new GlobalBeatMaster.OnBeatReset(OnGlobalBeatReset);
    }

    void OnGlobalBeatReset()
    {
        // A reset rewinds only the step counter and keeps the place in beatIds, so matching
        // resumes at the same entry.
        beatCounter = -1;
    }

    void OnGlobalBeat(int beatID)
    {
        if (finished)
            return;

        beatCounter++;

        if (beatCounter == beatLength)
        {
            beatCounter = 0;
        }

        if (beatCounter == beatIds[index] && Globals.beatMaster.GetBeatLayer(beatLayer))
        {
            PlayMakerFSM[] FSMs = GetComponents<PlayMakerFSM>();

            foreach (PlayMakerFSM fsm in FSMs )
                fsm.Fsm.Event(eventName);

            index++;

            if (index == beatIds.Count)
            {
                index = 0;
                if (!loop)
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
