using UnityEngine;

public class GlobalBeatFSMEvents : MonoBehaviour {

	void OnBeat(int index)
	{
		bool offbeat = false;
		float x = index * 0.5f;
		// True on even indices, so even indices send "_OnBeat" and odd ones send "_OffBeat". Every
		// beat also sends "_OnBeat" followed by its index.
		if(x - Mathf.FloorToInt(x) == 0)
		{
			offbeat = true;
		}

		PlayMakerFSM[] components = GetComponents<PlayMakerFSM>();
		foreach(PlayMakerFSM c in components)
		{
			if(offbeat)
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
