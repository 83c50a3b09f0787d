/*
 * Tests the beat master's timing and the order in which it dispatches beats. The public static
 * BeatMaster and Listener builders also set up a looping master clip and listeners on chosen beat
 * ids for other tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BeatClockTests
{
	public BeatClockTests()
	{
		Scenes.Reset();
	}

	public static GlobalBeatMaster BeatMaster(float loopSeconds, float startBeatTime)
	{
		GameObject go = new GameObject("BeatMaster");
		AudioSource loop = go.AddComponent<AudioSource>();
		loop.playOnAwake = false;
		loop.loop = true;
		// The seconds are converted to 44100 samples per second and truncated to an int: 8 s gives
		// 352800 samples.
		loop.clip = AudioClip.Create("masterLoop", (int)(loopSeconds * 44100), 1, 44100, false, false);
		GlobalBeatMaster master = go.AddComponent<GlobalBeatMaster>();
		master.masterLoop = loop;
		master.startBeatTime = startBeatTime;
		return master;
	}

	public static BeatListener Listener(params int[] beatIds)
	{
		BeatListener listener = new GameObject("Listener").AddComponent<BeatListener>();
		listener.beatIds = new List<int>(beatIds);
		return listener;
	}

	[Fact]
	public void BeatsFollowTheLoopAndListenersHearTheirBeats()
	{
		GlobalBeatMaster master = BeatMaster(8, 0.5f);
		List<string> heard = new List<string>();
		List<float> beatTimes = new List<float>();
		master.onBeatPriority += i => heard.Add("P" + i);
		master.onBeat += i => { heard.Add("B" + i); beatTimes.Add(Time.time); };
		BeatListener listener = Listener(0, 4);
		listener.onBeat += () => heard.Add("L");
		BeatListener quiet = Listener(0, 4);
		// A listener that starts inactive must never hear its beats.
		quiet.startActive = false;
		quiet.onBeat += () => heard.Add("Q");

		Host.RunSeconds(0.5f);
		// Nothing fires during the 0.5 s start time.
		Assert.Empty(heard);
		Host.RunSeconds(3.5f);

		// 3.5 s of loop at 0.125 s a beat; the first comes one beat after the start.
		Assert.InRange(beatTimes.Count, 26, 28);
		// Sixteen beats span 2 s, so each beat is 0.125 s, the 8 s loop divided into 64 beats.
		Assert.InRange(beatTimes[16] - beatTimes[0], 1.98f, 2.02f);
		List<string> afterListener = new List<string>();
		// Collects the entry just before each "L". A listener on beats 0 and 4 must be called
		// right after the priority event for that beat, and before onBeat.
		for (int i = 0; i < heard.Count; i++)
		{
			if (heard[i] == "L")
			{
				afterListener.Add(heard[i - 1]);
			}
		}
		Assert.Equal(new[] { "P0", "P4", "P0", "P4" }, afterListener);
		Assert.DoesNotContain("Q", heard);
		// onBeat for a beat comes immediately after onBeatPriority for the same beat.
		Assert.Equal(heard.IndexOf("P5") + 1, heard.IndexOf("B5"));
	}
}
