/*
 * Tests the beat blocks, pads and hazards against the real player and the real beat clock. The
 * constructor starts a looping clock whose onBeat handler records the last beat index and a
 * running count of beats, and ToBeat uses both to step to the next occurrence of a chosen beat.
 * Player counts kills through Killed, and Block, Floor and Listener build boxes and beat
 * listeners. The tests step to chosen beats and check collider trigger states, velocities, kills
 * and active flags.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// Beat blocks and pads, hazards: the real blocks on the real beat clock and player.
public class BeatBlocksTests
{
	/// <summary>
	/// Set by Player() and read by Vy().
	/// </summary>
	MyCharacterController player;
	/// <summary>
	/// Incremented by the player's Killed event.
	/// </summary>
	int kills;
	/// <summary>
	/// The total number of beats heard, so ToBeat can tell a new beat from an old index.
	/// </summary>
	int beats;
	/// <summary>
	/// The index of the last beat heard, or -1 before the first.
	/// </summary>
	int beat = -1;

	public BeatBlocksTests()
	{
		Scenes.Reset();
		// The beat clock: a looping track of 64 beats of 0.1 s, started at once.
		GameObject music = new GameObject("Beat");
		AudioSource loop = music.AddComponent<AudioSource>();
		// 6400 samples at 1000 per second give the 6.4 s loop.
		loop.clip = AudioClip.Create("loop", 6400, 1, 1000, false, false);
		loop.loop = true;
		GlobalBeatMaster clock = music.AddComponent<GlobalBeatMaster>();
		clock.masterLoop = loop;
		clock.startBeatTime = 0;
		clock.onBeat += i => { beat = i; beats++; };
		new GameObject("Colors").AddComponent<ColorChangeSystem>();
	}

	/// Runs frames up to the next beat with this index (0 to 15).
	void ToBeat(int index)
	{
		// The do-while always steps at least once. It keeps stepping while no new beat has come or
		// the last one has a different index. Called right after beat 4, ToBeat(4) therefore runs
		// on to the next beat 4.
		int from = beats;
		do
		{
			Host.Step(1);
		} while (beats == from || beat != index);
	}

	/// The player, made after the blocks so they read his contacts before he clears them.
	MyCharacterController Player(Vector3 position)
	{
		player = Scenes.Player(position);
		player.Killed += () => kills++;
		return player;
	}

	/// The shape visual the speed boost and the ceiling warp colour and turn.
	static void Visual(MyCharacterController player)
	{
		// The object stays inactive while it is built, so VisualShapes is only woken by
		// SetActive(true), once inUse and the shapes are set.
		GameObject go = new GameObject("Visual");
		go.SetActive(false);
		go.transform.parent = player.transform;
		GameObject shape = new GameObject("Shape");
		shape.transform.parent = go.transform;
		shape.AddComponent<Animation>().clip = new AnimationClip { name = "Morph" };
		PlayerShapeAnimation a = shape.AddComponent<PlayerShapeAnimation>();
		VisualShapes v = go.AddComponent<VisualShapes>();
		v.inUse = false;
		// All ten shape slots point to the same PlayerShapeAnimation.
		v.jumpFromCircle = v.jumpFromSquare = v.landRun = v.landStand = v.runLeft = v.runRight = v.stopLeft = v.stopRight = v.idle = v.idleCircle = a;
		go.SetActive(true);
		player.visualPlayer = v;
	}

	static GameObject Block(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject go = Scenes.Box(name, position, size, trigger);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Block"));
		return go;
	}

	static GameObject Floor()
	{
		return Block("Floor", new Vector3(0, -1, 0), new Vector3(100, 1, 1));
	}

	static BeatListener Listener(GameObject go, params int[] beatIds)
	{
		BeatListener listener = go.AddComponent<BeatListener>();
		listener.beatIds = new List<int>(beatIds);
		return listener;
	}

	static string Solid(BeatBlockSequence sequence)
	{
		// Writes one character per block of the sequence: # for solid and . for a trigger. For
		// example, "#.." means only the first block is solid.
		string s = "";
		foreach (BeatBlock b in sequence.GetBeatBlocks())
		{
			s += b.collider.isTrigger ? "." : "#";
		}
		return s;
	}

	float Vy()
	{
		return player.GetVelocity().y;
	}

	[Fact]
	public void JumpBlockLaunchesThePlayerOnItsThirdBeat()
	{
		// The pad is the ground under the player, 4 wide, listening on beats 0, 4 and 8.
		GameObject pad = Block("Pad", new Vector3(0, -1, 0), new Vector3(4, 1, 1));
		Listener(pad, 0, 4, 8);
		JumpBlock jump = pad.AddComponent<JumpBlock>();
		jump.retractCurve = new AnimationCurve();
		jump.jumpSoundSuccessPrefab = new GameObject("Sound");
		Player(new Vector3(0, 0.1f, 0));

		ToBeat(4);
		// At the second beat the player is still on the pad.
		Assert.True(player.IsOnGround());
		ToBeat(8);
		// The third beat launches him at more than 15 upward.
		Assert.True(Vy() > 15);
		Host.Step(10);
		Assert.True(player.transform.position.y > 2);
	}

	[Fact]
	public void BeatBlockKillsThePlayerInsideWhenItTurnsOn()
	{
		Floor();
		GameObject block = Block("Block", Vector3.zero, Vector3.one);
		Listener(block, 0, 8);
		// A disabled beat block starts as a trigger, so the player can stand inside it.
		block.AddComponent<BeatBlock>().startEnabled = false;
		Player(Vector3.zero);

		Host.Step(1);
		Assert.True(block.collider.isTrigger);
		ToBeat(0);
		// At beat 0 the block turns solid with the player inside it, and that kills him once.
		Assert.Equal(1, kills);
		Assert.False(block.collider.isTrigger);
	}

	[Fact]
	public void LaserBeamKillsInsideItsSegmentAfterAShortOverlapOnlyWhileOn()
	{
		Floor();
		// The laser is a trigger at y 3 that listens on beats 0 and 8 and starts off.
		GameObject laser = Block("Laser", new Vector3(0, 3, 0), Vector3.one, true);
		Listener(laser, 0, 8);
		LaserBeam beam = laser.AddComponent<LaserBeam>();
		beam.startEnabled = false;
		beam.offMaterial = new Material(Shader.Find("Off"));
		// The 1 by 4 trigger segment at the origin covers the player's position.
		GameObject segment = Block("Segment", Vector3.zero, new Vector3(1, 4, 1), true);
		segment.transform.parent = laser.transform;
		segment.AddComponent<LaserBeamSegment>().offMaterial = beam.offMaterial;
		Player(Vector3.zero);

		ToBeat(0);
		// When the laser turns on at beat 0, the player is not yet killed.
		Assert.Equal(0, kills);
		Host.Step(1);
		// One frame of overlap later he is killed.
		Assert.Equal(1, kills);
		ToBeat(8);
		player.ResumeAfterDeath();
		ToBeat(15);
		// Beat 8 turns the laser off. After the player resumes, he survives through beat 15.
		Assert.Equal(1, kills);
	}

	[Fact]
	public void SequenceTurnsItsBlocksOnOneByOneAndAllOffOnItsThirdBeat()
	{
		Floor();
		GameObject row = new GameObject("Row");
		// Adding the sequence while the row is inactive delays its Awake until SetActive(true), by
		// which point isMaterialMaster is already set.
		row.SetActive(false);
		for (int i = 0; i < 3; i++)
		{
			Block("Step", new Vector3(i * 2, 0, 0), Vector3.one).transform.parent = row.transform;
		}
		Listener(row, 0, 4, 8);
		BeatBlockSequence sequence = row.AddComponent<BeatBlockSequence>();
		sequence.isMaterialMaster = true;
		row.SetActive(true);
		// A second sequence shares the master's materials and keeps one block a child.
		GameObject other = new GameObject("Other");
		Block("Step", new Vector3(0, 5, 0), Vector3.one).transform.parent = other.transform;
		other.AddComponent<BeatBlockSequence>();
		// At x 4 the player stands inside the third step.
		Player(new Vector3(4, 0, 0));

		ToBeat(0);
		// The other sequence's block still has exactly one BeatBlock, so no second one was added
		// to it.
		Assert.Single(other.transform.GetChild(0).GetComponents<BeatBlock>());
		Assert.Equal("#..", Solid(sequence));
		Host.Step(12);
		// Twelve frames after beat 0 all three blocks are solid, and the third one turning solid
		// killed the player.
		Assert.Equal("###", Solid(sequence));
		Assert.Equal(1, kills);
		ToBeat(4);
		Assert.Equal("###", Solid(sequence));
		ToBeat(8);
		// The third beat, beat 8, turns all three blocks off at once.
		Assert.Equal("...", Solid(sequence));
	}

	[Fact]
	public void CollectionSwitchesItsBlocksUnlessDeactivated()
	{
		GameObject group = new GameObject("Group");
		// Nothing here listens to beats. The test calls OnBeat directly.
		BeatBlockCollection collection = group.AddComponent<BeatBlockCollection>();
		GameObject block = Block("Block", Vector3.zero, Vector3.one);
		block.AddComponent<BeatBlock>();
		block.transform.parent = group.transform;
		Player(new Vector3(10, 0, 0));
		Host.Step(1);

		collection.OnBeat();
		// The block starts solid, and one OnBeat turns it into a trigger.
		Assert.True(block.collider.isTrigger);
		collection.DeactivateCollection();
		collection.OnBeat();
		// While the collection is deactivated, OnBeat leaves the block as it is.
		Assert.True(block.collider.isTrigger);
		collection.ActivateCollection();
		collection.OnBeat();
		// Once activated again, OnBeat switches the block back to solid.
		Assert.False(block.collider.isTrigger);
	}

	[Fact]
	public void ScaleBeatBlockKillsOnlyWhileChangingSize()
	{
		Floor();
		GameObject grower = Block("Grower", new Vector3(3, 0, 0), Vector3.one);
		GameObject killer = Block("Killer", Vector3.zero, Vector3.one, true);
		killer.AddComponent<Killer>();
		Listener(grower, 0, 8);
		// The grower at x 3 controls the killer trigger at the origin, where the player stands.
		grower.AddComponent<ScaleBeatBlock>().killerBlock = killer;
		Player(Vector3.zero);

		Host.Step(3);
		// Before beat 0 the killer is harmless.
		Assert.Equal(0, kills);
		ToBeat(0);
		// Beat 0 starts the size change, and the killer kills the player.
		Assert.Equal(1, kills);
		Host.Step(20);
		// Twenty frames later the grower has reached a scale of 4.5 in x.
		Assert.Equal(4.5f, grower.transform.localScale.x);
		player.ResumeAfterDeath();
		Host.Step(10);
		// At a steady size the killer does not kill the resumed player.
		Assert.Equal(1, kills);
		ToBeat(8);
		// Beat 8 starts the next size change, and that brings a second kill.
		Assert.Equal(2, kills);
	}

	[Fact]
	public void JumpPadMakesJumpsFromInsideStrongerWhileOn()
	{
		Floor();
		// The 2 by 2 trigger pad surrounds the player's position.
		JumpPad pad = Block("Pad", Vector3.zero, new Vector3(2, 2, 1), true).AddComponent<JumpPad>();
		pad.triggeredGfx = new GameObject("Triggered");
		pad.turnedOnGfx = new GameObject("On");
		Player(Vector3.zero);
		Host.Step(5);

		Input.SetButton("Jump", true);
		Host.Step(1);
		// A jump from inside the pad while it is off gives the plain jump speed of 11.
		Assert.Equal(11, Vy(), 1);
		Input.SetButton("Jump", false);
		// Sixty frames let the player land before the next jump.
		Host.Step(60);
		pad.TurnOn();
		Input.SetButton("Jump", true);
		Host.Step(1);
		// With the pad on, the jump is 17.6, which is 1.6 times the plain 11.
		Assert.Equal(17.6f, Vy(), 1);
	}

	[Fact]
	public void CeilingWarpBlockCarriesThePlayerUpToTheCeilingOnItsThirdBeat()
	{
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		CameraScript cameraScript = camera.AddComponent<CameraScript>();
		// Built first, as the example builds him: his FixedUpdate runs before the block's.
		Visual(Player(Vector3.zero));
		// The warp block is the ground under the player, listening on beats 0, 4 and 8.
		GameObject warp = Block("Warp", new Vector3(0, -1, 0), new Vector3(4, 1, 1));
		Listener(warp, 0, 4, 8);
		CeilingWarpBlock block = warp.AddComponent<CeilingWarpBlock>();
		block.retractCurve = new AnimationCurve();
		block.cameraZone = new GameObject("Zone").AddComponent<CameraZone>();
		// The ceiling at y 6 is where the warp carries him.
		Block("Ceiling", new Vector3(0, 6, 0), new Vector3(20, 1, 1));
		cameraScript.targetObject = player.gameObject;

		ToBeat(4);
		// The second beat leaves the player standing still.
		Assert.Equal(0, Vy());
		ToBeat(8);
		Host.Step(10);
		float rise = Vy();
		Host.Step(9);
		Assert.True(rise > 11);
		// Ten frames after the third beat he rises at more than 11, and at the same speed nine
		// frames later.
		Assert.Equal(rise, Vy());
		Host.Step(3);
		// Three frames later he is at the ceiling, at y 5.
		Assert.Equal(5, player.transform.position.y, 1);
		Host.Step(5);
		// Five frames later he is falling.
		Assert.True(Vy() < 0);
	}

	[Fact]
	public void FloatersLiftThePlayerOnlyWhileOn()
	{
		// The float block under the player listens on beats 2 and 6.
		GameObject floor = Block("FloatBlock", new Vector3(0, -1, 0), new Vector3(4, 1, 1));
		Listener(floor, 2, 6);
		floor.AddComponent<FloatBlock>().startFloatSoundPrefab = new GameObject("Sound");
		// The ceiling at y 1.5 caps how high the floating player can go.
		Block("Ceiling", new Vector3(0, 1.5f, 0), new Vector3(20, 1, 1));
		GameObject zone = Block("Zone", Vector3.zero, new Vector3(4, 2, 1), true);
		// A zone listener with loop off, on beats 0 and 4, around the player.
		Listener(zone, 0, 4).loop = false;
		zone.AddComponent<FloatZone>().startAsActive = false;
		GlobalFloatZone global = new GameObject("Global").AddComponent<GlobalFloatZone>();
		global.onBeat = Listener(new GameObject("On"), 8);
		global.offBeat = Listener(new GameObject("Off"), 10);
		global.soonOffBeat = Listener(new GameObject("SoonOff"), 9);
		// The global float zone turns on at beat 8 and off at beat 10, with its warning beat 9 and
		// its end beat 15.
		global.terminateBeat = Listener(new GameObject("Terminate"), 15);
		GameObject key = new GameObject("Key");
		key.SetActive(false);
		global.key = key.AddComponent<Key>();
		Player(Vector3.zero);

		ToBeat(0);
		// Beat 0 turns the zone on, and it lifts him at 6.
		Assert.Equal(6, Vy());
		// The block under him turned on at beat 2 while he was up: it does not hold him.
		ToBeat(4);
		// Beat 4 turns the zone off, and he falls.
		Assert.True(Vy() < 0);
		ToBeat(8);
		// The global zone's on beat, 8, lifts him at 6 again.
		Assert.Equal(6, Vy());
		ToBeat(10);
		// The global zone's off beat, 10, drops him.
		Assert.True(Vy() < 0);
		ToBeat(2);
		// At the next beat 2 he is on the float block, and it lifts him at 6.
		Assert.Equal(6, Vy());
		ToBeat(6);
		// The block turns off at beat 6, and he falls again.
		Assert.True(Vy() < 0);
	}

	[Fact]
	public void ActiveSpeedBlockScalesRunJumpAndTheFsmValue()
	{
		GameObject road = Floor();
		// The floor itself is the speed block, listening on beat 0.
		Listener(road, 0);
		road.AddComponent<SpeedBlock>().jumpSoundSuccessPrefab = new GameObject("Sound");
		GameObject fsmObject = new GameObject("Fsm");
		FsmFloat value = new FsmFloat { Name = "_speedScale" };
		// The FSM's _speedScale float is the value SpeedBoostFSMValue is expected to write.
		fsmObject.AddComponent<PlayMakerFSM>().Fsm.Variables.FloatVariables = new[] { value };
		fsmObject.AddComponent<SpeedBoostFSMValue>();
		Visual(Player(Vector3.zero));
		player.gameObject.AddComponent<SpeedBoostManager>();

		Input.SetKey(KeyCode.RightArrow, true);
		ToBeat(0);
		Host.Step(60);
		// Holding right on the boosted floor gives a run speed of 13.5, which is 2.25 times the
		// plain 6 checked below.
		Assert.Equal(13.5f, player.GetVelocity().x, 1);
		// The FSM value reads 1 while the boost is on.
		Assert.Equal(1, value.Value, 2);
		Input.SetButton("Jump", true);
		Host.Step(1);
		// The boosted jump is 12.65, which is 1.15 times the plain jump of 11 from the jump pad
		// test.
		Assert.Equal(12.65f, Vy(), 1);
		Input.SetButton("Jump", false);
		ToBeat(0);
		Host.Step(50);
		// Past the next beat 0 the boost is gone, and the run speed is back to 6.
		Assert.Equal(6, player.GetVelocity().x, 1);
	}

	[Fact]
	public void MusicDoubleJumpLiftsThePlayerOnItsBeat()
	{
		Floor();
		GameObject music = new GameObject("DoubleJump");
		// The object stays inactive while its fields and listeners are added, so the component
		// wakes with them already set.
		music.SetActive(false);
		MusicDoubleJump jump = music.AddComponent<MusicDoubleJump>();
		jump.preJumpBeat = Listener(music, 2);
		jump.jumpBeat = Listener(new GameObject("Jump"), 4);
		jump.preJumpSound = Sound(music);
		jump.jumpSound = Sound(music);
		music.SetActive(true);
		Player(Vector3.zero);

		ToBeat(2);
		Assert.True(jump.preJumpSound.audio.isPlaying);
		// The pre-jump beat 2 only plays its sound and does not move the player.
		Assert.Equal(0, Vy());
		ToBeat(4);
		Assert.True(jump.jumpSound.audio.isPlaying);
		// Beat 4 plays the jump sound and lifts the player at more than 4.
		Assert.True(Vy() > 4);
	}

	static AudioSync Sound(GameObject parent)
	{
		GameObject go = new GameObject("Sound");
		go.transform.parent = parent.transform;
		// The AudioSource does not play on awake, so isPlaying shows whether the beat started it.
		go.AddComponent<AudioSource>().playOnAwake = false;
		return go.AddComponent<AudioSync>();
	}

	[Fact]
	public void PowerUpIsCollectedOnceAndGoesFiveSecondsLater()
	{
		Floor();
		// The pickup is a tall trigger at x 3, in the path of a player walking right.
		GameObject pickup = Block("PowerUp", new Vector3(3, 0, 0), new Vector3(1, 4, 1), true);
		pickup.AddComponent<Light>();
		PlayMakerFSM fsm = pickup.AddComponent<PlayMakerFSM>();
		pickup.AddComponent<PowerUp>();
		Player(Vector3.zero);

		Input.SetKey(KeyCode.RightArrow, true);
		// Walks right until the pickup records its first event, which marks the collection.
		while (fsm.Fsm.events.Count == 0)
		{
			Host.Step(1);
		}
		// Collecting the pickup hides it straight away.
		Assert.False(pickup.renderer.enabled);
		Host.Step(60);
		Input.SetKey(KeyCode.RightArrow, false);
		Input.SetKey(KeyCode.LeftArrow, true);
		Host.Step(180);
		// Walking back left across the spot for 180 frames records no second event.
		Assert.Equal(new[] { "_PowerUpCollected" }, fsm.Fsm.events);
		Assert.True(pickup);
		Host.Step(15);
		// The pickup still exists 240 frames after collection and is destroyed within 15 more. At
		// 5 frames per 0.1 s beat, that spans 4.8 to 5.1 s.
		Assert.False(pickup);
	}

	[Fact]
	public void ChaseKillerFadesInThenRunsToItsPivotKillingOnTheWay()
	{
		Floor();
		GameObject chaser = new GameObject("Chaser");
		// The killer is a child trigger placed 3 to the left of the chaser, which sits at the
		// origin.
		GameObject killer = Block("Killer", new Vector3(-3, 0, 0), Vector3.one, true);
		killer.AddComponent<Killer>();
		killer.transform.parent = chaser.transform;
		ChaseKiller chase = chaser.AddComponent<ChaseKiller>();
		chase.killer = killer;
		chase.targetPivot = new GameObject("Pivot");
		chase.targetPivot.transform.position = new Vector3(6, 0, 0);
		Player(Vector3.zero);
		Host.Step(1);
		// The killer is inactive until the chaser is started.
		Assert.False(killer.active);

		chaser.SendMessage("OnStartKiller");
		Host.Step(50);
		Assert.True(killer.active);
		// Fifty frames after OnStartKiller the killer is visible, but the chaser has not moved
		// yet.
		Assert.Equal(0, chaser.transform.position.x);
		Host.Step(60);
		// Sixty frames later the chaser has run across the player and killed him once.
		Assert.Equal(1, kills);
		Host.Step(110);
		Assert.Equal(6, chaser.transform.position.x, 2);
		// At the pivot at x 6 the chaser stops and hides its killer.
		Assert.False(killer.active);
	}

	[Fact]
	public void NoiseChaserCatchesUpFastWhenFarAndRestartsBehindTheRespawnedPlayer()
	{
		// The only floor is 10 wide, centred at x 20, under the player.
		Block("Floor", new Vector3(20, -1, 0), new Vector3(10, 1, 1));
		GameObject hazard = new GameObject("Hazard");
		hazard.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Hazard"));
		GameObject wall = new GameObject("Wall");
		// Wired while inactive, so the chaser wakes with its template and list already set.
		wall.SetActive(false);
		NoiseChaser chaser = wall.AddComponent<NoiseChaser>();
		chaser.killerTemplate = hazard;
		chaser.killers = new List<Transform>();
		wall.SetActive(true);
		Player(new Vector3(20, 0, 0));

		Host.Step(50);
		// Fifty frames in, the wall has moved to x 5, 15 behind the player.
		Assert.Equal(5, wall.transform.position.x, 1);
		player.Kill();
		Host.Step(40);
		// After the player is killed it moves on to x 10.
		Assert.Equal(10, wall.transform.position.x, 1);
		player.RespawnPlayerCharacter(new Vector3(20, 0, 0), false);
		// A respawn at x 20 puts the wall at x 4, 16 behind him.
		Assert.Equal(4, wall.transform.position.x, 1);
	}

	[Fact]
	public void BeamerWavesSpawnOnBeatTenAndDiveOnceWarpedUntilThePlayerDies()
	{
		Floor();
		GameObject group = new GameObject("Group");
		GameObject spawner = new GameObject("Spawner");
		spawner.transform.parent = group.transform;
		List<string> events = spawner.AddComponent<PlayMakerFSM>().Fsm.events;
		// The beamer template sits far above at y 50 and is inactive.
		GameObject beamer = Block("Beamer", new Vector3(0, 50, 0), Vector3.one, true);
		beamer.AddComponent<Killer>();
		beamer.AddComponent<BeatBeamer>();
		beamer.SetActive(false);
		BeatJumperSpawner spawn = spawner.AddComponent<BeatJumperSpawner>();
		spawn.SequenceParent = group.transform;
		spawn.BeatJumperObject = beamer;
		Player(Vector3.zero);
		Host.Step(1);

		spawn.StartSpawnSequence();
		ToBeat(10);
		BeatBeamer[] wave = group.GetComponentsInChildren<BeatBeamer>();
		// By beat 10, three or four beamers have spawned under the group.
		Assert.InRange(wave.Length, 3, 4);
		ToBeat(12);
		// No FSM event has been recorded by the first beat 12 after the wave.
		Assert.Empty(events);
		ToBeat(12);
		Assert.Contains("_BeamerWarped", events);
		// By the second beat 12 the wave has warped, and each beamer has recorded exactly one
		// attack.
		Assert.Equal(wave.Length, events.FindAll(e => e == "_BeamerAttacked").Count);
		float y = wave[0].transform.position.y;
		Host.Step(5);
		// In the next five frames the first beamer dives 2.4, which is 0.48 a frame.
		Assert.Equal(y - 2.4f, wave[0].transform.position.y, 1);

		player.Kill();
		player.RespawnPlayerCharacter(Vector3.zero, false);
		// Killing and respawning the player clears the wave.
		Assert.Empty(group.GetComponentsInChildren<BeatBeamer>());
		ToBeat(10);
		// After the respawn no new wave spawns on beat 10.
		Assert.Empty(group.GetComponentsInChildren<BeatBeamer>());
	}
}
