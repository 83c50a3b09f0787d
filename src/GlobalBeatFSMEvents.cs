/*
 * Relays each global beat to every PlayMaker FSM on this object. Even indices send _OnBeat and odd
 * ones send _OffBeat. Every beat also sends _OnBeat followed by the index, e.g. _OnBeat6.
 */
using UnityEngine;

public class GlobalBeatFSMEvents : MonoBehaviour {

	void OnBeat(int index)
	{
		bool isOnBeat = false;
		float x = index * 0.5f;
		if(x - Mathf.FloorToInt(x) == 0)
		{
			isOnBeat = true;
		}

		PlayMakerFSM[] fsms = GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM c in fsms)
		{
			if(isOnBeat)
				c.Fsm.Event("_OnBeat");
			else
				c.Fsm.Event("_OffBeat");

			c.Fsm.Event("_OnBeat" + index);

		}
	}

	// Use this for initialization
	void Start () {
		Globals.beatMaster.onBeat += OnBeat;
	}

	void Update () {
	}
}
