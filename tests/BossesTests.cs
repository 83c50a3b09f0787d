/*
 * Tests the bosses on a shared scene. The constructor sets up a 200-wide floor, the player at x 10
 * and a beat master on a 6.4 s loop, and StepToBeat advances frames to a given beat index. Part
 * builds boxes with a renderer and an AudioSource as children of a boss, Mark builds bare
 * transforms used as positions, Sync builds an AudioSync with a 10 s clip, and Events reads a boss
 * FSM's recorded events. Each test wires one boss's fields by hand, makes the calls its FSMs would
 * make, and checks positions, active flags and event order across beats and seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The first boss, the tunnel boss and the laser bosses, on the real player,
/// beat clock and physics. PlayMaker FSMs only record events here, so the tests make the calls
/// the bosses' FSMs make (StartBoss, WeakPointReleased ...).
public class BossesTests
{
	/// <summary>
	/// The one player shared by every test, which the tests respawn and kill.
	/// </summary>
	MyCharacterController player;
	/// <summary>
	/// The last beat index, which StepToBeat sets to -1 before it waits.
	/// </summary>
	int beat = -1;

	public BossesTests()
	{
		Scenes.Reset();
		Scenes.Box("Floor", new Vector3(0, -1, 0), new Vector3(200, 1, 1));
		player = Scenes.Player(new Vector3(10, 0.1f, 0));
		// A 6.4 s loop of 4 bars: one beat every 0.1 s (5 frames).
		GameObject go = new GameObject("Beats");
		AudioSource loop = go.AddComponent<AudioSource>();
		// 6400 samples at 1000 per second are the 6.4 s loop.
		loop.clip = AudioClip.Create("loop", 6400, 1, 1000, false, false);
		loop.loop = true;
		GlobalBeatMaster master = go.AddComponent<GlobalBeatMaster>();
		master.masterLoop = loop;
		master.startBeatTime = 0;
		master.onBeat += i => beat = i;
	}

	void StepToBeat(int index)
	{
		// Clearing beat first makes StepToBeat wait for a fresh beat, never one heard earlier.
		// Called right after beat 12, StepToBeat(12) waits a full cycle for the next one.
		beat = -1;
		// Allows at most 200 frames, 40 beats, before the assert below fails the test.
		for (int n = 0; n < 200 && beat != index; n++)
			Host.Step(1);
		Assert.Equal(index, beat);
	}

	static GameObject Part(string name, GameObject parent, Vector3 local)
	{
		// Built at the origin and then parented with a local position, so it ends up where the
		// parent puts it, for example 2 left of the hover boss for WeakLeft.
		GameObject go = Scenes.Box(name, Vector3.zero, Vector3.one);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		// The AudioSource lets a part also serve as a sound field, as the hover boss's
		// weakPointHitSound does through .audio.
		go.AddComponent<AudioSource>();
		go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}

	static Transform Mark(float x, float y)
	{
		GameObject go = new GameObject("Mark");
		go.transform.position = new Vector3(x, y, 0);
		return go.transform;
	}

	static BeatListener Listener(params int[] beats)
	{
		BeatListener listener = new GameObject("Listener").AddComponent<BeatListener>();
		listener.beatIds = new List<int>(beats);
		return listener;
	}

	static AudioSync Sync()
	{
		GameObject go = new GameObject("Sync");
		// 10000 samples at 1000 per second make a 10 s clip.
		go.AddComponent<AudioSource>().clip = AudioClip.Create("sound", 10000, 1, 1000, false, false);
		return go.AddComponent<AudioSync>();
	}

	static List<string> Events(Component c)
	{
		return c.GetComponent<PlayMakerFSM>().Fsm.events;
	}

	// The first boss

	/// The ground boss on the floor at x 0; its parts are one body.
	static Level1Boss FirstBoss()
	{
		GameObject go = new GameObject("FirstBoss");
		// A Rigidbody with no gravity, so the boss does not drop.
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<PlayMakerFSM>();
		GameObject body = Part("Body", go, Vector3.zero);
		Level1Boss boss = go.AddComponent<Level1Boss>();
		// Every role points to the same body part, making the whole boss one block.
		boss.gfxObject = boss.weakPointObject = boss.eye = boss.spawnPosition = boss.resetPosition = body;
		boss.weakPointHitSound = boss.hitWallSound = boss.shootBulletSound = body;
		return boss;
	}

	[Fact]
	public void FirstBossRunsIntoTheWallAndAWeakPointHitWhileStunnedTakesItToTheShootingPhase()
	{
		// The wall's near side is what stops the boss's run at x -5.
		Scenes.Box("Wall", new Vector3(-6, 1, 0), new Vector3(1, 4, 1));
		Level1Boss boss = FirstBoss();
		boss.StartBoss();
		boss.WeakspotHit();
		// A weak point hit before the boss has been stunned records nothing.
		Assert.Empty(Events(boss));
		Host.RunSeconds(7);
		Assert.Equal(new[] { "_StartRun" }, Events(boss));
		// Seven seconds after StartBoss the boss has run left to x -5 and recorded only _StartRun.
		Assert.Equal(-5, boss.transform.position.x, 1);
		// The wall's and the weak point's FSMs report the hits.
		boss.WallHit();
		boss.WeakspotHit();
		Assert.Equal(new[] { "_StartRun", "_WallHit", "_WeakPointHit" }, Events(boss));
		Host.RunSeconds(7);
		PlayerReflectionBullet ball = Object.FindObjectOfType<PlayerReflectionBullet>();
		Assert.Equal(PlayerReflectionBullet.BallType.World, ball.GetBallType());
		// Seven seconds after the stunned hit the boss shoots a World ball toward the player, on
		// its right.
		Assert.True(ball.GetVelocity().x > 0);
	}

	[Fact]
	public void FirstBossRecoversFromAStunOnTheBeatTurnedAroundAndDiesOnTheThirdWeakPointHit()
	{
		Level1Boss boss = FirstBoss();
		List<string> events = Events(boss);
		boss.StartBoss();
		// One frame lets the boss start before the wall hit.
		Host.Step(1);
		boss.WallHit();
		Host.RunSeconds(3);
		// Three seconds of stun end with no recovery until a beat 4 comes.
		Assert.DoesNotContain("_Recovered", events);
		StepToBeat(4);
		// Recovery is recorded as the second event, on beat 4.
		Assert.Equal("_Recovered", events[1]);
		Host.RunSeconds(4);
		// After recovering, the boss turns around and runs right, past x 1.
		Assert.True(boss.transform.position.x > 1);
		// Three stun and hit pairs give the three weak point hits.
		for (int i = 0; i < 3; i++)
		{
			boss.WallHit();
			boss.WeakspotHit();
		}
		Host.RunSeconds(3.9f);
		Assert.DoesNotContain("_BossDied", events);
		Host.RunSeconds(0.2f);
		Assert.Equal("_BossDied", events[events.Count - 1]);
		// The death comes between 3.9 and 4.1 s after the third hit. Unity's == reports the
		// destroyed boss as null.
		Assert.True(boss == null);
	}

	[Fact]
	public void FirstBossHitAfterItsStunRanOutButBeforeTheRecoveryBeatStaysDamaged()
	{
		Level1Boss boss = FirstBoss();
		boss.StartBoss();
		StepToBeat(0);
		boss.WallHit();
		// 152 frames after the wall hit on beat 0 the stun has run out, with no recovery recorded.
		Host.Step(152);
		Assert.DoesNotContain("_Recovered", Events(boss));
		boss.WeakspotHit();
		Host.Step(10);
		// The hit in that gap keeps the boss from recovering over the next 10 frames.
		Assert.DoesNotContain("_Recovered", Events(boss));
	}

	/// A cube of the first boss fight above the player, for the weapon's beam to hit.
	static BossCube8 Cube(bool started)
	{
		// The cube hangs at (10, 5), straight above the player, for the weapon's beam.
		GameObject go = Scenes.Box("Cube", new Vector3(10, 5, 0), Vector3.one);
		// No beat ids, so the cube fires on no beat of its own.
		go.AddComponent<BeatListener>().beatIds = new List<int>();
		BossCube8 cube = go.AddComponent<BossCube8>();
		cube.gfxParent = go;
		cube.gfx = go.AddComponent<B8To4Gfx>();
		((Behaviour)cube.gfx).enabled = false;
		cube.killerMaterial = new Material((Shader)null);
		cube.cubeHitSound = go.AddComponent<AudioSource>();
		cube.startActive = started;
		return cube;
	}

	[Fact]
	public void FirstBossWavesFollowOnTheBeatOnceTheWeaponHasHitEveryCubeAndTheLastFinishesTheLevel()
	{
		new GameObject("Killers").AddComponent<ColorChangeKillersSystem>();
		GameObject cam = new GameObject("Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraScript>().enabled = false;
		// The weapon is collected where the player stands; it aims on beat 0 and fires on beat 8.
		GameObject weapon = Scenes.Box("Weapon", new Vector3(10, 1, 0), Vector3.one, true);
		weapon.AddComponent<BeatListener>().beatIds = new List<int> { 0, 8 };
		WeaponLaser laser = weapon.AddComponent<WeaponLaser>();
		laser.animationNode = weapon.AddComponent<Animation>();
		laser.animationNode.clip = new AnimationClip { name = "charge" };
		weapon.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		laser.gfxLaser = new GameObject("Beam");
		laser.gfxLaser.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		laser.laserGfxSphere = laser.gfxLaser.transform;
		laser.laserWidthAnimation = new AnimationCurve();
		laser.chargeSound = laser.shootAudioToPitch = weapon.AddComponent<AudioSource>();
		laser.shootSoundLayer = weapon.AddComponent<AudioSyncLayer>();
		// Arena positions are bare marks, and the blocker is to be moved to x 5.
		laser.arenaEnterPos = Mark(0, 0);
		int preShots = 0;
		// Counts the weapon's aims.
		laser.preShotEvent += b => preShots++;

		GameObject go = new GameObject("Sequence");
		// The sequence listens on beat 0, where waves come in.
		go.AddComponent<BeatListener>().beatIds = new List<int> { 0 };
		Level1BossSequence fight = go.AddComponent<Level1BossSequence>();
		fight.weaponLaser = laser;
		BossCube8 first = Cube(true);
		fight.wave1 = new List<BossCube> { first };
		fight.wave2 = new List<BossCube> { Cube(false) };
		fight.finalCubes = new List<BossCube4>();
		fight.deadBossAnimation = go.AddComponent<Animation>();
		fight.spawnWaveFlash = go.AddComponent<ScreenFlash>();
		fight.spawnWaveSound = fight.finishedSound = go.AddComponent<AudioSource>();
		fight.arenaBlocker = Mark(0, 0).gameObject;
		fight.arenaBlockerPos = Mark(5, 0);
		fight.arenaEndWall = new GameObject("EndWall");
		fight.camZoneToDisable = go.AddComponent<CameraZone>();
		fight.camZoneToDisable.enabled = false;
		bool finished = false;
		fight.bossFightFinished += () => finished = true;

		Level1BossSound sound = new GameObject("Sound").AddComponent<Level1BossSound>();
		sound.bossSequence = fight;
		sound.weaponLaser = laser;
		sound.firstBossCube = first;
		sound.firstBossCubeGFX = first.gfx;
		sound.bossLayer = new GameObject("BossLayer").AddComponent<AudioSyncLayer>();
		sound.bossFightFinishedSoundLayer = new GameObject("EndLayer").AddComponent<AudioSyncLayer>();
		// The boss loop plays under the boss layer, and the end loop under the finished layer
		// starts stopped.
		AudioSync bossLoop = Sync(), endLoop = Sync();
		bossLoop.transform.parent = sound.bossLayer.transform;
		endLoop.transform.parent = sound.bossFightFinishedSoundLayer.transform;
		endLoop.audio.Stop();
		sound.preBoss = sound.weaponLoop = sound.bossMissLoop = sound.bomberHitLoop = sound.bomberMissLoop = sound.shootLeft = sound.shootRight = Sync();
		sound.bossHitLoop = Sync();
		sound.bossHitLoop.transform.parent = sound.transform;
		sound.bossHitLoop.audio.loop = true;
		// The hit loop plays from the start but stays muted until the first cube is hit.
		sound.bossHitLoop.audio.Play();
		sound.respawnLoop = Sync();
		sound.bossHitLoop.audio.mute = true;
		sound.leftcubes = sound.rightcubes = new List<BossCube>();

		StepToBeat(0);
		StepToBeat(0);
		// One aim by the second beat 0.
		Assert.Equal(1, preShots);
		StepToBeat(8);
		Host.Step(1);
		// The frame after beat 8 the beam has damaged the first cube.
		Assert.True(first.IsDamaged());
		// That hit moved the arena blocker to (5, 0).
		Assert.Equal(new Vector3(5, 0, 0), fight.arenaBlocker.transform.position);
		// The hit unmuted the hit loop and muted the respawn loop.
		Assert.True(!sound.bossHitLoop.audio.mute && sound.respawnLoop.audio.mute);
		Assert.True(sound.bossHitLoop.audio.isPlaying);
		// The next wave comes on the first beat 0 after two seconds; the weapon skips one aim.
		Host.RunSeconds(1.9f);
		// 1.9 s after the hit the second wave has not started yet.
		Assert.False(fight.wave2[0].IsStarted());
		StepToBeat(0);
		Assert.True(fight.wave2[0].gameObject.activeSelf);
		// The second wave is active at the next beat 0, and that beat also brought the second aim.
		Assert.Equal(2, preShots);
		StepToBeat(8);
		Host.Step(1);
		Assert.True(finished && !fight.arenaEndWall.activeSelf);
		// Hitting the last cube finishes the fight, hides the end wall and stores a level progress
		// of 2.
		Assert.Equal(2, PlayerPrefs.GetInt("LevelProgress"));
		// At the finish the boss loop stops and the end loop plays.
		Assert.True(!bossLoop.audio.isPlaying && endLoop.audio.isPlaying);
	}

	// The tunnel boss

	/// The evil block of the tunnel's end, rising from below the tunnel (y -4 to 4, x -7 to 7).
	static TunnelBossEvilBlock EvilBlock()
	{
		GameObject go = new GameObject("Evil");
		// The block waits below the tunnel at (3, -4), where a respawn also puts it back.
		go.transform.position = new Vector3(3, -4, 0);
		go.AddComponent<Rigidbody>().isKinematic = true;
		TunnelBossEvilBlock evil = go.AddComponent<TunnelBossEvilBlock>();
		evil.attackSound = go.AddComponent<AudioSource>();
		evil.gfx = Mark(0, 0);
		evil.leftUpPos = Mark(-7, 4);
		evil.rightDownPos = Mark(7, -4);
		evil.normalLeft = Mark(-7, 0).gameObject;
		evil.normalRight = Mark(7, 0).gameObject;
		// The tight positions are marks far above, at y 100.
		evil.tightLeft = evil.tightRight = Mark(0, 100).gameObject;
		// It attacks on beat 0 and gets its warning on beat 14, with both listeners of each pair
		// shared.
		evil.attackListener = evil.attackListener2 = Listener(0);
		evil.preAttackListener = evil.preAttackListener2 = Listener(14);
		return evil;
	}

	/// Blocks fall from above the tunnel's top (y 4) or rise from below its bottom (y -4) into
	/// five slots 3.5 apart from x -7. A bar spawns on beats 0 2 4 6 (five-block waves 0 2 4 6 8)
	/// and attacks on 12 (falling blocks) and 14 (rising ones). The fly scroll is started as the
	/// player's entering its zone starts it; its own updates, which need his visuals, are left off.
	TunnelBossSequence Tunnel(List<int> attacks)
	{
		GameObject go = new GameObject("Tunnel");
		go.AddComponent<BeatListener>().beatIds = new List<int> { 0 };
		TunnelBossSequence tunnel = go.AddComponent<TunnelBossSequence>();
		// Every attack's number is appended to the caller's list.
		tunnel.attack += attacks.Add;
		tunnel.flyScrolling = new GameObject("Fly").AddComponent<FlyScrolling>();
		// The scroll is started below by hand, and it does no updates of its own.
		tunnel.flyScrolling.enabled = false;
		tunnel.flyScrolling.scrollingBlocksParent = Mark(0, 0);
		tunnel.flyScrolling.enabledWhenScrolling = new GameObject("Scrolling");
		GameObject zone = new GameObject("Zone");
		zone.SetActive(false);
		tunnel.flyScrolling.floatZone = zone.AddComponent<FloatZone>();
		// The player's visuals are a VisualShapes on an inactive object.
		player.visualPlayer = zone.AddComponent<VisualShapes>();
		tunnel.attackBlockTemplate = new GameObject("Template");
		tunnel.leftBorderSpawnPos = Mark(-7, 0);
		Transform up = Mark(0, 4), down = Mark(0, -4);
		// Sixteen blocks, each moving between the same top mark at y 4 and bottom mark at y -4.
		for (int i = 0; i < 16; i++)
		{
			GameObject b = new GameObject("Block");
			b.AddComponent<Rigidbody>().isKinematic = true;
			TunnelBossBlock block = b.AddComponent<TunnelBossBlock>();
			block.tunnelUpPos = up;
			block.tunnelDownPos = down;
			block.gfx = Mark(0, 0);
			tunnel.attackBlocks.Add(block);
		}
		tunnel.attackPatternSimple = Sync();
		tunnel.attackPatternComplex = Sync();
		tunnel.simpleAttackListener = Listener(0, 2, 4, 6);
		tunnel.complexAttackListener = Listener(0, 2, 4, 6, 8);
		tunnel.preAttackListener = Listener(8);
		tunnel.preAttackListener2 = Listener(10);
		tunnel.attackListener = Listener(12);
		tunnel.attackListener2 = Listener(14);
		tunnel.attackSound1 = tunnel.attackSound2 = go.AddComponent<AudioSource>();
		// One frame lets the new components start before the scroll is started.
		Host.Step(1);
		tunnel.flyScrolling.StartScrolling();
		return tunnel;
	}

	static List<TunnelBossBlock> Active(TunnelBossSequence tunnel)
	{
		// The blocks whose objects are active, in list order.
		return tunnel.attackBlocks.FindAll(b => b.gameObject.activeSelf);
	}

	[Fact]
	public void TunnelSendsAWaveOfBlocksIntoItsSlotsAndAttacksWithItOnTheBeat()
	{
		List<int> attacks = new List<int>();
		TunnelBossSequence tunnel = Tunnel(attacks);
		StepToBeat(6);
		// By beat 6 the first wave fills four of the five slots at -7 + 3.5 k, and the slot at x 0
		// stays empty.
		Assert.Equal(new[] { -7f, -3.5f, 3.5f, 7f }, Active(tunnel).ConvertAll(b => b.transform.position.x));
		StepToBeat(12);
		// Beat 12 brings the first attack, numbered 1.
		Assert.Equal(new[] { 1 }, attacks);
		Host.RunSeconds(0.3f);
		// 0.3 s later the attacking blocks have left the top and are below y 3.
		Assert.True(Active(tunnel).TrueForAll(b => b.transform.position.y < 3));
		// The next wave fills slots 0 4 3 2.
		StepToBeat(6);
		// Only the blocks still at the top, above y 3, belong to the new wave.
		Assert.Equal(new[] { -7f, 7f, 3.5f, 0f }, Active(tunnel).FindAll(b => b.transform.position.y > 3).ConvertAll(b => b.transform.position.x));
	}

	[Fact]
	public void TunnelRespawnRestartsTheWavesAtTheFirstOrPastTheFourthAtTheFourth()
	{
		List<int> attacks = new List<int>();
		TunnelBossSequence tunnel = Tunnel(attacks);
		StepToBeat(12);
		StepToBeat(12);
		// The respawn comes after the second attack.
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		// The respawn clears every block.
		Assert.Empty(Active(tunnel));
		for (int i = 0; i < 6; i++)
			StepToBeat(12);
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		StepToBeat(12);
		// Attacks 1 and 2 come before the first respawn, which restarts the count at 1. Six more
		// reach 6, and after the second respawn the next attack is 5.
		Assert.Equal(new[] { 1, 2, 1, 2, 3, 4, 5, 6, 5 }, attacks);
	}

	[Fact]
	public void BombWavesBurstIntoFourBulletsEachOnTheBeatAndARespawnRestartsThem()
	{
		GameObject go = new GameObject("Bombs");
		go.AddComponent<BeatListener>().beatIds = new List<int> { 0 };
		TunnelBulletBombsSequence bombs = go.AddComponent<TunnelBulletBombsSequence>();
		bombs.bulletsParent = Mark(0, 0);
		// Far left of the player, bombs drop to y 4 or rise to y -4 in columns 3.5 apart.
		bombs.UpLeftSpawnPos = Mark(-40, 4);
		bombs.DownLeftSpawnPos = Mark(-40, -4);
		bombs.simpleBeat = Listener(0, 2, 4);
		// The complex beat and the end listener share one listener on beat 0.
		bombs.complexBeat = bombs.endListener = Listener(0);
		bombs.attackBeat1 = Listener(12);
		bombs.attackBeat2 = Listener(14);
		bombs.fadeInTrack = Sync();
		bombs.testSpawnSound = bombs.explodeSound = bombs.endSound = go.AddComponent<AudioSource>();
		GameObject template = new GameObject("Bomb");
		template.SetActive(false);
		// The bomb template stays inactive, so only its copies are in play.
		template.AddComponent<Rigidbody>().isKinematic = true;
		TunnelBulletBomb bomb = template.AddComponent<TunnelBulletBomb>();
		bomb.lines = new List<Renderer>();
		bomb.speed = 10;
		bomb.bulletsParent = bombs.bulletsParent;
		// The bullet template is a half-size trigger box parented to the bomb template.
		bomb.bulletTemplate = Scenes.Box("Bullet", Vector3.zero, Vector3.one * 0.5f, true);
		bomb.bulletTemplate.transform.parent = template.transform;
		bomb.bulletTemplate.AddComponent<Rigidbody>().isKinematic = true;
		bomb.bulletTemplate.AddComponent<BulletBossBullet>();
		bombs.tunnelBombTemplate = template;
		Host.Step(1);
		// The fade-in track is muted before the sequence starts.
		bombs.fadeInTrack.Mute();
		bombs.StartSequence();

		StepToBeat(4);
		Host.RunSeconds(0.5f);
		Object[] wave = Object.FindObjectsOfType(typeof(TunnelBulletBomb));
		// Beat 4 plus 0.5 s shows two bombs at the top, at x -36.5 and -29.5, which are 3.5 and
		// 10.5 to the right of the spawn at -40.
		Assert.Equal(new[] { new Vector3(-36.5f, 4, 0), new Vector3(-29.5f, 4, 0) }, System.Array.ConvertAll(wave, b => ((Component)b).transform.position));
		StepToBeat(12);
		Host.Step(1);
		// A frame after beat 12 both bombs are destroyed, and the fade-in track is unmuted.
		Assert.True(wave[0] == null && wave[1] == null && !bombs.fadeInTrack.audio.mute);
		// Each bomb bursts into four bullets, so there are eight.
		Assert.Equal(8, bombs.bulletsParent.GetComponentsInChildren<BulletBossBullet>().Length);
		Host.RunSeconds(0.5f);
		Vector3 p = bombs.bulletsParent.GetChild(0).position;
		Assert.True(p.y < 2);
		// x + 36.5 equals y - 4, so this bullet has moved as far left as down, on a 45 degree
		// diagonal from the first bomb's spot.
		Assert.Equal(p.x + 36.5f, p.y - 4, 3);

		// The next wave's middle bomb rises from below.
		StepToBeat(4);
		Host.RunSeconds(0.5f);
		wave = Object.FindObjectsOfType(typeof(TunnelBulletBomb));
		// The second bomb of the next wave comes from below, at y -4.
		Assert.Equal(-4, ((Component)wave[1]).transform.position.y);
		player.Kill();
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		player.ResumeAfterDeath();
		Host.Step(1);
		// The respawn clears the wave and mutes the fade-in track again.
		Assert.Empty(Object.FindObjectsOfType(typeof(TunnelBulletBomb)));
		Assert.True(bombs.fadeInTrack.audio.mute);
		StepToBeat(4);
		Host.RunSeconds(0.5f);
		// The sequence restarts, and the next beat 4 brings two bombs again.
		Assert.Equal(2, Object.FindObjectsOfType(typeof(TunnelBulletBomb)).Length);
	}

	static ColorChange Change(Transform parent, Color color)
	{
		ColorChange change = new GameObject("Change").AddComponent<ColorChange>();
		change.transform.parent = parent;
		// Each change gets its own shared material named Background, and a target material in the
		// given colour.
		change.sharedMaterial = new Material((Shader)null) { name = "Background" };
		change.targetColorMaterial = new Material((Shader)null) { color = color };
		return change;
	}

	[Fact]
	public void TunnelColoursTurnToTheNextSchemeOnTheFourthAttackAndADeathBeforeTheFifthTakesThemBack()
	{
		List<int> attacks = new List<int>();
		TunnelBossSequence tunnel = Tunnel(attacks);
		new GameObject("Colors").AddComponent<ColorChangeSystem>();
		ColorSphere sphere = new GameObject("Sphere").AddComponent<ColorSphere>();
		// This black change is the one the sphere shows. The test reads its target colour.
		Material shown = Change(sphere.transform, Color.black).targetColorMaterial;
		TunnelBossColorSystem colors = new GameObject("TunnelColors").AddComponent<TunnelBossColorSystem>();
		colors.colorSphere = sphere;
		colors.colorSchemes = new List<Transform>();
		colors.playgroundMaterials = new List<Material>();
		foreach (Color c in new[] { Color.red, Color.green, Color.blue, Color.white })
		{
			// Each scheme is the parent mark of a change, in the order red, green, blue, white.
			colors.colorSchemes.Add(Change(Mark(0, 0), c).transform.parent);
			colors.playgroundMaterials.Add(new Material((Shader)null));
		}
		colors.evilBlock = new GameObject("Evil").AddComponent<TunnelBossEvilBlock>();
		colors.evilBlock.enabled = false;
		colors.AreasWithBossPlayground = new List<GameObject>();
		colors.bossPlaygroundMaterial = new Material((Shader)null);
		colors.tunnelTopPos = Mark(0, 100);
		colors.tunnelBossSequence = tunnel;
		Host.Step(1);
		// After the first frame the sphere shows the first scheme, red.
		Assert.Equal(Color.red, shown.color);
		while (attacks.Count < 4)
			StepToBeat(12);
		Host.RunSeconds(0.6f);
		// After the fourth attack it has turned to green.
		Assert.Equal(Color.green, shown.color);
		player.Kill();
		Host.RunSeconds(0.6f);
		// A death before the fifth attack turns it back to red.
		Assert.Equal(Color.red, shown.color);
	}

	[Fact]
	public void EvilBlockSlamsTowardThePlayerOnItsBeatOnceSettledAndEndsAfterElevenAttacks()
	{
		TunnelBossEvilBlock evil = EvilBlock();
		List<int> attacks = new List<int>();
		evil.attack += attacks.Add;
		bool finished = false;
		evil.blockFinished += () => finished = true;
		Host.Step(1);
		evil.EnterScene();
		StepToBeat(0);
		// The first beat 0 after entering, with the block not yet settled, brings no attack.
		Assert.Empty(attacks);
		Host.RunSeconds(4);
		StepToBeat(0);
		// After 4 s, the next beat 0 brings attack 0.
		Assert.Equal(new[] { 0 }, attacks);
		Host.RunSeconds(1.3f);
		// Down past the player, then along the floor toward him as far as its bound.
		Assert.Equal(new Vector3(7, -4, 0), evil.transform.position);
		StepToBeat(0);
		Host.RunSeconds(1);
		// A second after the next attack it is up at y 4.
		Assert.Equal(4, evil.transform.position.y);
		for (int i = 0; i < 9; i++)
			StepToBeat(0);
		Host.RunSeconds(1);
		Assert.Equal(11, attacks.Count);
		Assert.True(finished);
		// Eleven attacks end the block, which is then at y -14, below the tunnel.
		Assert.Equal(-14, evil.transform.position.y);
	}

	[Fact]
	public void EndSequenceWarnsAndFiresItsLasersAfterTwoAttackBeatsAndARespawnRewindsThem()
	{
		TunnelBossEvilBlock evil = EvilBlock();
		// An empty handler gives attack a subscriber.
		evil.attack += i => { };
		TunnelBossEndSequence end = new GameObject("End").AddComponent<TunnelBossEndSequence>();
		end.evilBlock = evil;
		end.masterBlock = new GameObject("Master").AddComponent<BeatBlockSequence>();
		end.blockSequences = new List<BeatBlockSequence>();
		end.preLasers = new List<GameObject>();
		for (int i = 0; i < 5; i++)
		{
			end.blockSequences.Add(new GameObject("Laser").AddComponent<BeatBlockSequence>());
			end.preLasers.Add(new GameObject("Warning"));
		}
		end.translatingWalls = Mark(0, 0).gameObject;
		end.translatingWallsTarget = Mark(-3, 0).gameObject;
		// Entering, the evil block's attack and the end of scrolling all share the evil block's
		// listener on beat 0.
		end.enterSceneBeat = end.evilCubeAttackBeat = end.endScrollingBeat = evil.attackListener;
		end.laserWarningBeat = end.prepreTurnOnLaserBeat = Listener(4);
		end.preTurnOnLaserBeat = Listener(8);
		end.turnOnLaserBeat = Listener(12);
		end.endSoundLayer = end.endSoundReverse = new GameObject("Layer").AddComponent<AudioSyncLayer>();
		end.laserSound = Sync();
		Host.Step(1);
		end.StartSequence();
		StepToBeat(0);
		StepToBeat(8);
		// After the first beat 0 there is no warning yet at beat 8.
		Assert.False(end.preLasers[0].activeSelf);
		StepToBeat(0);
		StepToBeat(0);
		StepToBeat(8);
		// After two more beat 0s, beat 8 shows warnings 0 and 4.
		Assert.Equal(new[] { true, false, false, false, true }, end.preLasers.ConvertAll(g => g.activeSelf));
		StepToBeat(12);
		// Beat 12 drops the first laser sequence to a local y of -35 and unmutes the laser sound.
		Assert.Equal(-35, end.blockSequences[0].transform.localPosition.y);
		Assert.False(end.laserSound.audio.mute);
		StepToBeat(8);
		// The next beat 8 shows warning 2 alone.
		Assert.Equal(new[] { false, false, true, false, false }, end.preLasers.ConvertAll(g => g.activeSelf));
		StepToBeat(8);
		Host.RunSeconds(0.1f);
		// 0.1 s after the following beat 8, the walls have moved left past x -1.
		Assert.True(end.translatingWalls.transform.position.x < -1);

		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		Host.Step(1);
		// The respawn hides the warnings, mutes the laser, and puts the walls back at the origin
		// and the block back at its start.
		Assert.True(end.preLasers.TrueForAll(g => !g.activeSelf) && end.laserSound.audio.mute);
		Assert.Equal(Vector3.zero, end.translatingWalls.transform.position);
		Assert.Equal(new Vector3(3, -4, 0), evil.transform.position);
		// The evil block enters again and the lasers wait for two attack beats anew.
		StepToBeat(0);
		StepToBeat(8);
		Assert.False(end.preLasers[0].activeSelf);
		Host.RunSeconds(1);
		// A second after the respawn the block has risen above y -3.
		Assert.True(evil.transform.position.y > -3);
	}

	// The laser bosses

	LaserHoverBoss HoverBoss()
	{
		GameObject go = new GameObject("HoverBoss");
		// The boss's place is (0, 5), where StartBoss returns it.
		go.transform.position = new Vector3(0, 5, 0);
		go.AddComponent<PlayMakerFSM>();
		LaserHoverBoss boss = go.AddComponent<LaserHoverBoss>();
		boss.laserBeams = Part("Lasers", go, Vector3.zero);
		boss.collision = Part("Collision", go, Vector3.zero);
		// The weak points sit 2 to the left and right of the centre.
		boss.weakPointLeft = Part("WeakLeft", go, Vector3.left * 2);
		boss.weakPointRight = Part("WeakRight", go, Vector3.right * 2);
		// The collision part's AudioSource serves as both hurt sounds.
		boss.damageSound = boss.weakPointHitSound = boss.collision;
		// The shot template waits far off; with no direction set it does not move.
		boss.bulletPrefab = Scenes.Box("Shot", new Vector3(0, 50, 0), Vector3.one, true);
		boss.bulletPrefab.AddComponent<Rigidbody>().isKinematic = true;
		boss.bulletPrefab.AddComponent<LaserHoverChaseBullet>();
		Host.Step(1);
		return boss;
	}

	void HitAndRelease(LaserHoverBoss boss)
	{
		// One hit and release, followed by 2.5 s, leaves the boss waiting for beat 0.
		boss.LeftWeakPointHit();
		boss.WeakPointReleased();
		Host.RunSeconds(2.5f);
	}

	[Fact]
	public void HoverBossWakesOnStartBossReturnsToItsPlaceAndThenChasesThePlayer()
	{
		LaserHoverBoss boss = HoverBoss();
		boss.transform.position = new Vector3(-6, 9, 0);
		Host.RunSeconds(1);
		// Without StartBoss the boss stays where it was put and records nothing.
		Assert.Equal(new Vector3(-6, 9, 0), boss.transform.position);
		Assert.Empty(Events(boss));

		boss.StartBoss();
		Assert.True(boss.laserBeams.active);
		Host.RunSeconds(8);
		// Eight seconds after StartBoss it is back at (0, 5) and has recorded _BossEntered.
		Assert.Equal(0, boss.transform.position.x, 1);
		Assert.Equal(5, boss.transform.position.y, 1);
		Assert.Contains("_BossEntered", Events(boss));
		boss.StartChaseState();
		Host.RunSeconds(8);
		// Eight seconds of chase keep it within 1.5 of the player's x of 10 and of y 5.
		Assert.InRange(boss.transform.position.x, 8.5f, 11.5f);
		Assert.InRange(boss.transform.position.y, 3.5f, 6.5f);
	}

	[Fact]
	public void HoverBossTakesAHitAndResumesTheChaseOnBeatZero()
	{
		LaserHoverBoss boss = HoverBoss();
		boss.LeftWeakPointHit();
		Assert.Equal(new[] { "_WeakPointHit" }, Events(boss));
		Assert.True(boss.weakPointHitSound.audio.isPlaying);
		boss.WeakPointReleased();
		// After the release the left weak point is hidden.
		Assert.False(boss.weakPointLeft.active);
		Host.RunSeconds(2.5f);
		// 2.5 s after the release there is still no chase.
		Assert.DoesNotContain("_ChasePlayer", Events(boss));

		StepToBeat(0);
		Assert.Equal(new[] { "_WeakPointHit", "_WeakPointReleased", "_ChasePlayer" }, Events(boss));
		// At beat 0 it chases again, with its lasers and weak point back.
		Assert.True(boss.laserBeams.active && boss.weakPointLeft.active);
		Host.RunSeconds(2);
		Assert.True(boss.transform.position.x > 2);
	}

	[Fact]
	public void HoverBossFiresOnBeatEightInLaterRoundsAndDiesOnTheThirdHitOfTheChase()
	{
		Scenes.Box("Wall", new Vector3(-30, 5, 0), new Vector3(1, 10, 1));
		LaserHoverBoss boss = HoverBoss();
		HitAndRelease(boss);
		StepToBeat(0);
		StepToBeat(8);
		// The still template is also counted, so a single object means the first round fired no
		// shot.
		Assert.Single(Object.FindObjectsOfType(typeof(LaserHoverChaseBullet)));

		HitAndRelease(boss);
		StepToBeat(8);
		Object[] shots = Object.FindObjectsOfType(typeof(LaserHoverChaseBullet));
		// In the next round beat 8 fires two shots, three objects with the template.
		Assert.Equal(3, shots.Length);
		// The shots fly out through their own boss; the left one shrinks away at a wall.
		Host.RunSeconds(6);
		Assert.True(shots[1] == null && ((Component)shots[2]).transform.position.x > 40);

		// A respawn rewinds the count to the first round's, so three more hits are needed.
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		// The respawn puts the boss back at (2, 5).
		Assert.Equal(new Vector3(2, 5, 0), boss.transform.position);
		HitAndRelease(boss);
		StepToBeat(8);
		HitAndRelease(boss);
		StepToBeat(8);
		// Two hits after the respawn do not kill it.
		Assert.DoesNotContain("_Dying", Events(boss));
		boss.RightWeakPointHit();
		boss.WeakPointReleased();
		// The third hit after the respawn makes _Dying the last recorded event.
		Assert.Equal("_Dying", Events(boss)[Events(boss).Count - 1]);
		Host.RunSeconds(3.1f);
		Assert.Contains("_Dead", Events(boss));
		// 3.1 s later it is dead, and its collision is hidden.
		Assert.False(boss.collision.active);
	}

	[Fact]
	public void ChaseBossDropsInChasesAtItsTargetHeightsAndOneHitFinishesIt()
	{
		GameObject go = new GameObject("ChaseBoss");
		go.transform.position = new Vector3(0, 3, 0);
		go.AddComponent<PlayMakerFSM>();
		LaserChaseBoss boss = go.AddComponent<LaserChaseBoss>();
		boss.laserBeams = Part("Lasers", go, Vector3.zero);
		boss.collision = Part("Collision", go, Vector3.zero);
		boss.weakPointLeft = Part("WeakLeft", go, Vector3.left * 2);
		boss.weakPointRight = Part("WeakRight", go, Vector3.right * 2);
		boss.targetHeights = new GameObject("Heights");
		// The target heights are y 2 at x 0 and y 6 at x 20.
		Part("H0", boss.targetHeights, new Vector3(0, 2, 0));
		Part("H1", boss.targetHeights, new Vector3(20, 6, 0));
		Host.Step(1);
		// After one frame the boss waits 10 above its start, at y 13.
		Assert.Equal(13, go.transform.position.y);
		// Before the fight a respawn leaves it waiting above.
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		Assert.Equal(13, go.transform.position.y);

		boss.StartBoss();
		Host.RunSeconds(8);
		Assert.Contains("_BossEntered", Events(boss));
		Assert.True(boss.laserBeams.active);
		boss.StartChaseState();
		Host.RunSeconds(8);
		// Halfway between the heights 2 and 6, bobbing by up to one.
		Assert.InRange(go.transform.position.x, 8.5f, 11.5f);
		Assert.InRange(go.transform.position.y, 2.7f, 5.3f);

		// Once fighting, a respawn puts it 10 behind the player at the height there.
		player.RespawnPlayerCharacter(new Vector3(30, 0.1f, 0), true);
		Assert.Equal(new Vector3(20, 6, 0), go.transform.position);

		boss.LeftWeakPointHit();
		// One left hit hides the lasers and the weak point.
		Assert.False(boss.laserBeams.active || boss.weakPointLeft.active);
		Host.RunSeconds(2.9f);
		Assert.DoesNotContain("_BossDestroyed", Events(boss));
		Host.RunSeconds(0.2f);
		// The boss is destroyed between 2.9 and 3.1 s after the hit, following _BossDamaged.
		Assert.Equal(new[] { "_BossDamaged", "_BossDestroyed" }, Events(boss).FindAll(e => e != "_BossEntered"));
		Vector3 stopped = go.transform.position;
		player.RespawnPlayerCharacter(new Vector3(10, 0.1f, 0), true);
		Host.RunSeconds(1);
		// Once destroyed, a respawn no longer moves it.
		Assert.Equal(stopped, go.transform.position);
	}
}
