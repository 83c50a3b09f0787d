/*
 * Builds a small level by hand and drives it frame by frame through simulated input to check
 * death, respawn, keys, savepoints, the player's animation states, sounds and trails. Each test
 * resets the scenes first, then the Level helper creates the beat clock, colour system, floor,
 * killer, player, camera, spawn and savepoints. It then steps 60 frames so the player lands. Tests
 * add further parts with small builders that keep each object inactive until its fields are
 * filled. After that they assert on the counters bound to the Killed and Respawned events and on
 * component state.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// Death and respawn, the player's looks and sounds, on a small level run frame by frame.
public class DeathTests
{
	MyCharacterController player;
	VisualShapes shapes;
	int killed, respawned;

	public DeathTests()
	{
		Scenes.Reset();
	}

	static Material Mat()
	{
		return new Material(Shader.Find("Diffuse"));
	}

	static AudioSource Sound(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		AudioSource source = go.AddComponent<AudioSource>();
		// Play on awake is off, so an isPlaying check only passes when the code itself starts the
		// sound. The clip is one second long: 44100 samples, mono, at 44100 Hz.
		source.playOnAwake = false;
		source.clip = AudioClip.Create(name, 44100, 1, 44100, false, false);
		return source;
	}

	/// The player's shapes: one clip per animation slot, each with its renderer; the visual spins
	/// in the air.
	static VisualShapes Visual(MyCharacterController player)
	{
		GameObject go = new GameObject("Visual");
		// The object stays inactive until every animation slot is filled, so the components' Awake
		// and OnEnable see complete fields once it is reactivated below.
		go.active = false;
		go.transform.parent = player.transform;
		VisualShapes shapes = go.AddComponent<VisualShapes>();
		// Reflection visits every public field of type PlayerShapeAnimation. Each gets a child
		// named after the field, with a renderer, an Animation and a clip of the same name, so new
		// slots are filled without changing this helper.
		foreach (FieldInfo f in typeof(VisualShapes).GetFields())
		{
			if (f.FieldType == typeof(PlayerShapeAnimation))
			{
				GameObject clip = new GameObject(f.Name);
				clip.transform.parent = go.transform;
				clip.AddComponent<MeshRenderer>().sharedMaterial = Mat();
				clip.AddComponent<Animation>().clip = new AnimationClip { name = f.Name };
				f.SetValue(shapes, clip.AddComponent<PlayerShapeAnimation>());
			}
		}
		go.AddComponent<VisualJumpRotation>();
		go.active = true;
		player.visualPlayer = shapes;
		return shapes;
	}

	/// The beat clock, the colour system, a floor from x -5 to 45 with a killer at x 14, the player
	/// (with Death) and the camera, the Levels folder with the spawn point at x 0 and the given
	/// savepoints, the levels manager; then the spawn drops the player onto the floor.
	Savepoint[] Level(params float[] savepointsX)
	{
		GameObject beat = new GameObject("Beat");
		// Inactive until masterLoop is set, so the beat master starts with its loop assigned. The
		// loop is 8 s long: 8 × 44100 samples at 44100 Hz.
		beat.active = false;
		AudioSource loop = beat.AddComponent<AudioSource>();
		loop.clip = AudioClip.Create("Loop", 8 * 44100, 1, 44100, false, false);
		loop.loop = true;
		beat.AddComponent<GlobalBeatMaster>().masterLoop = loop;
		beat.active = true;
		new GameObject("Colors").AddComponent<ColorChangeSystem>();
		Scenes.Box("Floor", new Vector3(20, -1, 0), new Vector3(50, 1, 1));
		Scenes.Box("Killer", new Vector3(14, 0, 0), new Vector3(1, 2, 1), true).AddComponent<Killer>();

		player = Scenes.Player(new Vector3(0, 3, 0));
		shapes = Visual(player);
		player.gameObject.AddComponent<Death>();
		// These counters let tests assert that each event fired exactly once.
		player.Killed += () => killed++;
		player.Respawned += () => respawned++;
		GameObject cam = new GameObject("Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraScript>().targetObject = player.gameObject;

		GameObject levels = new GameObject("Levels");
		GameObject spawn = Scenes.Box("Spawn", Vector3.zero, Vector3.one, true);
		spawn.transform.parent = levels.transform;
		// Kept inactive while its black screen and invisible floor are wired in.
		spawn.active = false;
		SpawnPoint sp = spawn.AddComponent<SpawnPoint>();
		sp.blackScreen = spawn.AddComponent<MeshRenderer>();
		sp.invisibleFloor = Scenes.Box("Invisible floor", new Vector3(0, -1, 0), Vector3.one);
		spawn.active = true;
		// The savepoints keep the order they were given in, so saves[i] sits at savepointsX[i].
		Savepoint[] saves = new Savepoint[savepointsX.Length];
		for (int i = 0; i < saves.Length; i++)
		{
			GameObject save = Scenes.Box("Save", new Vector3(savepointsX[i], 1, 0), new Vector3(1, 4, 1), true);
			save.transform.parent = levels.transform;
			saves[i] = save.AddComponent<Savepoint>();
		}
		new GameObject("Levels manager").AddComponent<LevelsManager>();
		// Sixty frames let the player fall from y 3 and settle on the floor before any test input.
		Host.Step(60);
		return saves;
	}

	PlayerAudio Audio()
	{
		GameObject go = new GameObject("Audio");
		// Inactive until every sound source is attached.
		go.active = false;
		go.transform.parent = player.transform;
		PlayerAudio audio = go.AddComponent<PlayerAudio>();
		audio.jumpSound = Sound("Jump", go.transform);
		audio.run = Sound("Run", go.transform);
		audio.run.loop = true;
		audio.runStop = Sound("Run stop", go.transform);
		audio.land = Sound("Land", go.transform);
		audio.death = Sound("Death", go.transform);
		audio.respawn = Sound("Respawn", go.transform);
		audio.deathClip = AudioClip.Create("Death clip", 44100, 1, 44100, false, false);
		audio.respawnClip = AudioClip.Create("Respawn clip", 44100, 1, 44100, false, false);
		audio.runFadeOutCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
		go.active = true;
		return audio;
	}

	/// Runs right into the killer at x 14 (killed about 0.3 s before the key is let go).
	void RunIntoKiller()
	{
		// The right arrow is held for 125 frames, long enough to reach x 14 from the spawn.
		Input.SetKey(KeyCode.RightArrow, true);
		Host.Step(125);
		Input.SetKey(KeyCode.RightArrow, false);
	}

	[Fact]
	public void KillerKillsOnceAndPlayerRespawnsAtTheLastSavepointPassed()
	{
		// The savepoints are given out of order. Their global IDs follow position rather than
		// array order: the one at x 10 is 1 and the one at x 20 is 2.
		Savepoint[] saves = Level(20, 10);
		Material block = Mat();
		Globals.colorChangeSystem.AddDeathUpdateMaterial(block);
		GameObject gfx = new GameObject("Savepoint gfx");
		gfx.active = false;
		SavepointGfx marker = gfx.AddComponent<SavepointGfx>();
		// The marker follows the savepoint at x 10, the last one passed before the killer. A
		// constant scale curve keeps its size fixed.
		marker.savepoint = saves[1];
		marker.scaleCurve = new AnimationCurve(new Keyframe(0, 1));
		gfx.active = true;

		RunIntoKiller();
		Assert.Equal(1, killed);
		Assert.Equal(2, saves[0].GetGlobalSavepointID());
		Assert.Equal(1, Globals.levelsManager.GetCurrentCheckPoint());
		Assert.Equal(9, gfx.transform.position.y, 2);
		// Ten frames after the kill the registered material's _Death is above 50. It is back to 0
		// after respawn.
		Host.Step(10);
		Assert.True(block.GetFloat("_Death") > 50);

		Host.Step(50);
		Assert.Equal(1, killed);
		Assert.Equal(1, respawned);
		Assert.False(player.IsDead());
		Assert.True(player.IsOnGround());
		// The respawn lands at x 10, the last savepoint passed, not at the spawn point at x 0.
		Assert.Equal(10, player.transform.position.x, 2);
		Assert.Equal(0, player.transform.position.y, 2);
		Assert.Equal(0, block.GetFloat("_Death"));
	}

	[Fact]
	public void MirroredViewHidesSavepointsButKeepsOneThatIsAlsoASpawnPoint()
	{
		Level();
		// The view is mirrored before the two new savepoints exist. One frame later the plain
		// savepoint is hidden and the one that also carries a SpawnPoint stays active.
		Globals.Camera.GetComponent<CameraScript>().MirrorCamera();
		GameObject plain = Scenes.Box("Save", new Vector3(20, 1, 0), Vector3.one, true);
		plain.AddComponent<Savepoint>();
		GameObject both = Scenes.Box("Save and spawn", new Vector3(30, 1, 0), Vector3.one, true);
		SpawnPoint spawn = both.AddComponent<SpawnPoint>();
		spawn.dontSpawn = true;
		spawn.invisibleFloor = both;
		spawn.blackScreen = both.AddComponent<MeshRenderer>();
		both.AddComponent<Savepoint>();
		Host.Step(1);

		Assert.False(plain.activeSelf);
		Assert.True(both.activeSelf);
	}

	static Key Key(float x)
	{
		GameObject go = Scenes.Box("Key", new Vector3(x, 1, 0), Vector3.one, true);
		// Inactive until the sounds, rotation nodes and curve are set.
		go.active = false;
		Key key = go.AddComponent<Key>();
		key.pickUpSound = Sound("Pick up", go.transform);
		key.collectedLoopSound = Sound("Loop", go.transform).gameObject;
		key.gfxRotationNode = new GameObject("Key rotation");
		key.saveRotationNode = new GameObject("Key save rotation");
		key.saveRotationCurve = new AnimationCurve();
		go.active = true;
		return key;
	}

	[Fact]
	public void KeyCarriedThroughASavepointStaysAndOneTakenAfterGoesBack()
	{
		// The key at x 5 is taken before the savepoint at x 10. The key at x 12 is taken after it,
		// just before the killer at x 14.
		Level(10);
		Key carried = Key(5);
		Key lost = Key(12);

		RunIntoKiller();
		// At death the player holds both keys. After respawn only the key carried through the
		// savepoint remains, and the other returns to within 0.5 of its start.
		Assert.Equal(2, player.GetCurrentKeys().Count);
		Host.Step(60);
		Assert.True(carried.IsKeyCollected());
		Assert.False(lost.IsKeyCollected());
		Assert.Equal(new[] { carried }, player.GetCurrentKeys());
		Assert.True((new Vector3(12, 1, 0) - lost.transform.position).magnitude < 0.5f);
	}

	[Fact]
	public void DeathModsSoundsAndEffectsFollowTheDeathAndStopAfterRespawn()
	{
		Level();
		PlayerAudio audio = Audio();
		GameObject fx = new GameObject("Death effects");
		fx.active = false;
		AudioSource music = fx.AddComponent<AudioSource>();
		music.playOnAwake = false;
		// A volume scale of 0.5 is what the music's volume shows during death.
		fx.AddComponent<AudioDeathDownSample>().deathVolumeScale = 0.5f;
		fx.AddComponent<AudioDeathMute>();
		GlobalAudioDeathDownSample downsample = fx.AddComponent<GlobalAudioDeathDownSample>();
		// The fade-back curve falls from 1 to 0 over 0.5 s after respawn, bringing the downsample
		// back to 1 within the next 60 frames.
		downsample.fadeBackCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));
		PlayMakerFSM fsm = fx.AddComponent<PlayMakerFSM>();
		fx.AddComponent<PlayerFSMEvents>();
		fx.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		GlitchyDeathEffect glitch = fx.AddComponent<GlitchyDeathEffect>();
		// The blend markers are the Levels root at the origin and the killer at x 14, where the
		// player dies.
		glitch.leftBlendPos = GameObject.Find("Levels").transform;
		glitch.rightBlendPos = GameObject.Find("Killer").transform;
		glitch.maxChanceForGlitch = 2; // sure to show near the right marker
		fx.active = true;

		RunIntoKiller();
		Assert.Equal(0.5f, music.volume);
		Assert.True(music.mute);
		Assert.Equal(76, downsample.downsample);
		Assert.Equal(new[] { "_PlayerKilled" }, fsm.Fsm.events);
		Assert.True(fx.renderer.enabled);
		// By the time of this check, the death source holds the respawn clip.
		Assert.Equal("Respawn clip", audio.death.clip.name);

		// Sixty frames after the kill, the player has respawned and every death effect is undone.
		Host.Step(60);
		Assert.Equal(1f, music.volume);
		Assert.False(music.mute);
		Assert.Equal(1, downsample.downsample);
		Assert.Equal(new[] { "_PlayerKilled", "_PlayerRespawned" }, fsm.Fsm.events);
		Assert.False(fx.renderer.enabled);
	}

	[Fact]
	public void VisualGoesFromIdleToRunToJumpAndTheJumpSoundPlays()
	{
		Level();
		PlayerAudio audio = Audio();
		Host.Step(1);
		// Landing from the spawn drop shows the idle state through the land clip.
		Assert.Same(shapes.landStand, shapes.GetCurrentAnimation());

		Input.SetKey(KeyCode.RightArrow, true);
		Host.Step(20);
		Assert.Same(shapes.runRight, shapes.GetCurrentAnimation());
		Assert.False(audio.jumpSound.isPlaying);

		// The jump press while running switches to the jump clip within two frames and starts the
		// jump sound.
		Input.SetButton("Jump", true);
		Host.Step(2);
		Assert.Same(shapes.jumpFromCircle, shapes.GetCurrentAnimation());
		Assert.True(audio.jumpSound.isPlaying);
	}

	[Fact]
	public void RunLoopHoldsThroughEachTakeOffAndLandingAndStoppingSound()
	{
		Level();
		PlayerAudio audio = Audio();
		// VisualJumpRotation turns this transform while the player is in the air.
		Transform spin = shapes.transform;
		Input.SetKey(KeyCode.RightArrow, true);
		Host.Step(10);
		Assert.True(audio.run.isPlaying);

		Input.SetButton("Jump", true);
		Host.Step(10);
		// Mid-air the visual is turned and the land sound has not started. After landing, the land
		// sound plays and the turn is back to zero.
		Assert.NotEqual(0, spin.localRotation.eulerAngles.z);
		Assert.False(audio.land.isPlaying);
		Host.Step(35);
		Assert.True(player.IsOnGround());
		Assert.True(audio.land.isPlaying);
		Assert.Equal(0, spin.localRotation.eulerAngles.z);

		// The second take-off too keeps the loop at full volume for 0.2 s, then it fades.
		Input.SetButton("Jump", false);
		// Jump is released for a frame so the next press counts as a new take-off.
		Host.Step(1);
		Input.SetButton("Jump", true);
		Host.Step(8);
		Assert.Equal(1f, audio.run.volume);
		Host.Step(20);
		Assert.True(audio.run.volume < 1);
		Assert.False(audio.runStop.isPlaying);

		// Letting go of the right arrow plays the stop sound within 30 frames.
		Input.SetKey(KeyCode.RightArrow, false);
		Host.Step(30);
		Assert.True(audio.runStop.isPlaying);
	}

	static GameObject Shape(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat();
		return go;
	}

	/// Renderers shown with some alpha under root.
	static int Shown(GameObject root)
	{
		int n = 0;
		foreach (Renderer r in root.GetComponentsInChildren<Renderer>())
		{
			// A renderer counts only when it is enabled and its shared material's alpha is above
			// zero.
			if (r.enabled && r.sharedMaterial.color.a > 0)
			{
				n++;
			}
		}
		return n;
	}

	[Fact]
	public void TrailsFollowTheRunningPlayerAlongHisPathAndVanishWhenHeDies()
	{
		Level();
		GameObject trail = new GameObject("Trail");
		trail.active = false;
		trail.AddComponent<PlayerHistory>();
		NewTrail copies = trail.AddComponent<NewTrail>();
		// One unparented template stands in for all three shapes.
		copies.squareTemplate = copies.circleTemplate = copies.triangleTemplate = Shape("Shape", null);
		copies.rotationPivot = shapes.transform;
		copies.trailProjectMaterial = Mat();
		GameObject effect = new GameObject("Trail effect");
		effect.active = false;
		PlayerTrailEffect parts = effect.AddComponent<PlayerTrailEffect>();
		parts.partTemplate = Shape("Part", effect.transform).AddComponent<PlayerTrailPart>();
		parts.jumpPartTemplate = Shape("Jump part", effect.transform).AddComponent<PlayerTrailPart>();
		// Both part templates are hidden, so they never count as shown parts.
		parts.partTemplate.renderer.enabled = parts.jumpPartTemplate.renderer.enabled = false;
		parts.rotationNode = shapes.transform;
		trail.active = effect.active = true;
		Host.Step(10);
		// While the player stands still no trail parts are shown.
		Assert.Equal(0, Shown(effect));

		Input.SetKey(KeyCode.RightArrow, true);
		Host.Step(20);
		Assert.True(Shown(trail) > 0);
		Assert.True(Shown(effect) > 0);
		foreach (Renderer r in trail.GetComponentsInChildren<Renderer>())
		{
			if (r.enabled)
			{
				// Every shown trail copy lies within 2 units behind the player on the x axis.
				Assert.InRange(r.transform.position.x, player.transform.position.x - 2, player.transform.position.x);
			}
		}

		// Killed at x 14 some 20 steps before this.
		Host.Step(110);
		// The player is dead at this point, and no trail copy or part is shown.
		Assert.True(player.IsDead());
		Assert.Equal(0, Shown(trail) + Shown(effect));
	}
}
