/*
 * Tests reflection balls and the cube boss's bullets, each in a fresh scene. The constructor gives
 * every test a beat master on an 8-second loop, the killer colour system, a main camera and a long
 * floor. The Block and Emitter helpers add a PlayMakerFSM, and Events returns that FSM's live
 * Fsm.events list, so tests can check which events fired and in what order. The Pool helper
 * parents inactive bullets under a BulletCollection and bombs under its bulletBombsParent. Flying
 * counts only the bullets that are currently active. Each test builds its objects, advances frames
 * with Host.Step or StepUntil, and checks positions, active flags, velocities and recorded events.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Reflection balls and switches, and the cube boss and its bullets.
public class BallsAndCubeBossTests
{
	/// <summary>
	/// xUnit makes a new instance for every test, so this setup runs before each test, right after
	/// Scenes.Reset.
	/// </summary>
	public BallsAndCubeBossTests()
	{
		Scenes.Reset();
		GameObject globals = new GameObject("Globals");
		AudioSource loop = globals.AddComponent<AudioSource>();
		// 8 * 44100 samples at 44100 per second make the master loop exactly 8 seconds of mono
		// audio.
		loop.clip = AudioClip.Create("loop", 8 * 44100, 1, 44100, false, false);
		loop.loop = true;
		loop.playOnAwake = false;
		GlobalBeatMaster master = globals.AddComponent<GlobalBeatMaster>();
		master.masterLoop = loop;
		// A zero start time gives no lead-in before the beats. BeatClockTests shows a start time
		// of 0.5 delaying every beat by that much.
		master.startBeatTime = 0;
		globals.AddComponent<ColorChangeKillersSystem>();
		GameObject cam = new GameObject("Camera");
		// The MainCamera tag is what Camera.main looks for.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// One 100-wide strip below the origin is the ground for every test. The player and the
		// blocks sit along the x axis above it.
		Scenes.Box("Floor", new Vector3(0, -1, 0), new Vector3(100, 1, 1));
	}

	/// The player on the Player layer, which the balls' rays leave out.
	static MyCharacterController Player(float x)
	{
		MyCharacterController player = Scenes.Player(new Vector3(x, 0.1f, 0));
		// The chained assignment sets the first child's layer, then gives the root the same value,
		// so both objects end up on the Player layer.
		player.gameObject.layer = player.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Player");
		return player;
	}

	static GameObject Block(Vector3 position, bool trigger, GameObject parent = null)
	{
		// Builds a unit box that may be a trigger. It carries a renderer and an FSM, so components
		// on it have a material to change and an event list to write to.
		GameObject go = Scenes.Box("Block", position, Vector3.one, trigger);
		// A material with no shader still gives components a material and colour they can read and
		// set.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		go.AddComponent<PlayMakerFSM>();
		// This uses Unity's object-to-bool conversion, so a null or destroyed parent leaves the
		// block at the scene root.
		if (parent)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	/// <summary>
	/// Returns the FSM's own list rather than a copy, so events recorded later show up in a list a
	/// test is already holding.
	/// </summary>
	static List<string> Events(Component c)
	{
		return c.GetComponent<PlayMakerFSM>().Fsm.events;
	}

	/// <summary>
	/// The FSM is added before BallEmitter. Tests read _BallEmitted and _BallCollected from it.
	/// </summary>
	static BallEmitter Emitter()
	{
		GameObject go = new GameObject("Emitter");
		go.AddComponent<PlayMakerFSM>();
		return go.AddComponent<BallEmitter>();
	}

	static void StepUntil(System.Func<bool> done)
	{
		// Checks the condition before each frame and stops as soon as it holds, allowing at most
		// 200 frames. A condition that is already true costs no frame.
		for (int i = 0; i < 200 && !done(); i++)
		{
			Host.Step(1);
		}
		// Fails the test if 200 frames passed without the condition becoming true.
		Assert.True(done());
	}

	static PlayerReflectionBullet Ball()
	{
		// Returns null once the ball is gone, which is how the tests tell that a ball was
		// collected.
		return Object.FindObjectOfType<PlayerReflectionBullet>();
	}

	[Fact]
	public void EmittedBallReflectsOffAWallAndKillsThePlayerAsAWorldBall()
	{
		// The player stands 8 units left of the wall at x 5, and the emitter sits at the origin
		// between them.
		MyCharacterController player = Player(-3);
		Block(new Vector3(5, 0, 0), false);
		BallEmitter emitter = Emitter();
		// Two frames let the new components run their first updates before a ball is emitted.
		Host.Step(2);
		emitter.EmitBall();
		Assert.Equal("_BallEmitted", Events(emitter)[0]);

		// Tracks the rightmost x the ball reaches before it comes back. The loop stops once the
		// player is dead, or after 100 frames.
		float furthest = 0;
		for (int i = 0; i < 100 && !player.IsDead(); i++)
		{
			Host.Step(1);
			furthest = Mathf.Max(furthest, Ball().transform.position.x);
		}
		// A peak between 4 and 4.5 shows the ball turned back at the wall instead of passing
		// through it.
		Assert.InRange(furthest, 4f, 4.5f);
		Assert.True(player.IsDead());
		// The ball ended within 0.6 of the player's x of -3, which is where it hit him.
		Assert.InRange(Ball().transform.position.x, -3.6f, -2.4f);
	}

	[Fact]
	public void BallIsCollectedAtABulletRemoverOrByThePlayerUnlessItIsAWorldBall()
	{
		MyCharacterController player = Player(-3);
		// The glass sends the ball back from x 4. The BulletRemover at x -1.5 stands between the
		// returning ball and the player at x -3.
		BallHitReturn glass = Block(new Vector3(4, 0, 0), false).AddComponent<BallHitReturn>();
		Block(new Vector3(-1.5f, 0, 0), false).AddComponent<BulletRemover>();
		BallEmitter emitter = Emitter();
		// Moving the emitter to x 1 starts the ball between the remover and the glass.
		emitter.transform.position = new Vector3(1, 0, 0);
		Host.Step(2);
		emitter.EmitBall();
		Host.Step(50);
		Assert.Null(Ball());
		Assert.False(player.IsDead());
		// The emitter recorded only the emission and the collection, in that order.
		Assert.Equal(new[] { "_BallEmitted", "_BallCollected" }, Events(emitter));
		Assert.Equal(new[] { "_BallHitReturnHit", "_BallHit", "_BallReturned" }, Events(glass));

		// A player's (green) ball is collected by the player instead of killing him.
		emitter.EmitBall();
		// Respawns the existing ball as a Green ball at x -1, heading left toward the player, with
		// the emitter as its owner.
		Ball().SpawnBullet(new Vector3(-1, 0, 0), Vector3.left, PlayerReflectionBullet.BallType.Green, emitter);
		Host.Step(30);
		Assert.Null(Ball());
		Assert.False(player.IsDead());
		// Index 3 follows emitted, collected and emitted from the two emissions, so this is the
		// second collection.
		Assert.Equal("_BallCollected", Events(emitter)[3]);
	}

	[Fact]
	public void BallTogglesOnOffBlockEmitsPastTheCentreOfABlockEmitterAndIsHeld()
	{
		// The on/off block is a trigger at x 2, and its solid child at y 3 is what the ball
		// switches off.
		GameObject onOff = Block(new Vector3(2, 0, 0), true);
		GameObject onOffChild = Block(new Vector3(2, 3, 0), false, onOff);
		onOff.AddComponent<OnOffBlock>();
		GameObject emitterBlock = Block(new Vector3(4, 0, 0), true);
		// The block at x 4 holds an inactive solid child at the same spot. That child only appears
		// after the ball has passed the block's centre.
		GameObject emitted = Block(new Vector3(4, 0, 0), false, emitterBlock);
		emitterBlock.AddComponent<BlockEmitter>();
		HoldSwitch hold = Block(new Vector3(7, 0, 0), false).AddComponent<HoldSwitch>();
		BallEmitter emitter = Emitter();
		Host.Step(2);
		emitter.EmitBall();

		// Steps until the ball is near the centre at x 4, or until the child has already appeared,
		// so both outcomes can be checked.
		StepUntil(() => Ball().transform.position.x > 3.9f || emitted.activeSelf);
		// The child is still hidden when the ball is a tenth short of the centre.
		Assert.False(emitted.activeSelf);
		Assert.False(onOffChild.activeSelf);
		Host.Step(2);
		// Two frames later the ball is past the centre and the child has appeared.
		Assert.True(emitted.activeSelf);
		Host.Step(30);
		Assert.False(emitted.activeSelf);
		// After 30 frames the emitted child is gone, and the switch at x 7 holds the ball 0.4
		// toward the camera.
		Assert.Equal(new Vector3(7, 0, -0.4f), Ball().transform.position);
		Host.Step(10);
		// Ten frames later the ball is still in the same place, so it is being held rather than
		// passing by.
		Assert.Equal(new Vector3(7, 0, -0.4f), Ball().transform.position);
		Assert.Equal("_HoldSwitchHit", Events(hold)[0]);
	}

	[Fact]
	public void DirectionTurnsTheBallAfterAPauseIntoASwitch()
	{
		GameObject turn = Block(new Vector3(3, 0, 0), true);
		// A 90 degree turn about z makes the direction block send the ball upward toward the
		// switch at y 4.
		turn.transform.rotation = Quaternion.Euler(0, 0, 90);
		turn.AddComponent<Direction>();
		Switch button = Block(new Vector3(3, 4, 0), false).AddComponent<Switch>();
		BallEmitter emitter = Emitter();
		Host.Step(2);
		emitter.EmitBall();
		// Waits for the first frame in which the ball has an upward velocity.
		StepUntil(() => Ball().GetVelocity().y > 0);
		Vector3 paused = Ball().transform.position;
		// The turn happens at the block's x of 3, checked to two decimal places.
		Assert.Equal(3, paused.x, 2);
		Host.Step(9);
		// Nine frames with an upward velocity but no movement are the pause before the ball sets
		// off.
		Assert.Equal(paused, Ball().transform.position);
		Host.Step(25);
		Assert.Equal(Color.green, button.renderer.material.color);
		// The ball bounced back down from the switch after turning it green.
		Assert.True(Ball().GetVelocity().y < 0);
	}

	/// <summary>
	/// Makes bullets + bombs objects, each with a trigger sphere and a kinematic Rigidbody. The
	/// first bullets are inactive BulletBossBullets under the pool, each with the given lifeTime.
	/// The rest are BulletBombs under bulletBombsParent that point back to the pool. For example,
	/// Pool(12, 1, 1) makes 12 bullets and 1 bomb.
	/// </summary>
	static BulletCollection Pool(int bullets, float lifeTime, int bombs = 0)
	{
		BulletCollection pool = new GameObject("Bullets").AddComponent<BulletCollection>();
		pool.bulletBombsParent = new GameObject("Bombs").transform;
		for (int i = 0; i < bullets + bombs; i++)
		{
			GameObject go = new GameObject("Bullet");
			go.AddComponent<SphereCollider>().isTrigger = true;
			go.AddComponent<Rigidbody>().isKinematic = true;
			if (i < bullets)
			{
				go.transform.parent = pool.transform;
				go.AddComponent<BulletBossBullet>().lifeTime = lifeTime;
				go.SetActive(false);
			}
			else
			{
				go.transform.parent = pool.bulletBombsParent;
				go.AddComponent<BulletBomb>().bulletCollection = pool;
			}
		}
		return pool;
	}

	static List<BulletBossBullet> Flying(BulletCollection pool)
	{
		// GetComponentsInChildren without includeInactive already skips inactive objects. FindAll
		// then also requires IsBulletActive.
		return new List<BulletBossBullet>(pool.GetComponentsInChildren<BulletBossBullet>()).FindAll(b => b.IsBulletActive());
	}

	/// <summary>
	/// Builds a boss cube on its own object, with a BeatListener on the given beats. Its gfxParent
	/// is a trigger Block at the same spot, parented to the cube. The cube's only AudioSource
	/// serves as its hit sound.
	/// </summary>
	static T Cube<T>(Vector3 position, bool startActive, params int[] beats) where T : BossCube
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = position;
		go.AddComponent<BeatListener>().beatIds = new List<int>(beats);
		go.AddComponent<AudioSource>().playOnAwake = false;
		T cube = go.AddComponent<T>();
		cube.gfxParent = Block(position, true, go);
		cube.killerMaterial = new Material((Shader)null);
		// go.audio is the AudioSource added a few lines above.
		cube.cubeHitSound = go.audio;
		cube.startActive = startActive;
		return cube;
	}

	static BossCube8 Cube8(Vector3 position, BulletCollection pool, params int[] beats)
	{
		// A Cube8 starts active, shares the given pool, and uses its own AudioSource for the shot
		// sound.
		BossCube8 cube = Cube<BossCube8>(position, true, beats);
		cube.bulletCollection = pool;
		cube.shootSound = cube.audio;
		return cube;
	}

	[Fact]
	public void Cube8SpraysOnItsBeatABulletKillsThePlayerAndBulletsLeavePlay()
	{
		// The player stands at x 4, below and to the right of the cube at (0, 4). The pool holds
		// exactly the 4 bullets one spray needs, each with a lifeTime of 1.
		MyCharacterController player = Player(4);
		BulletCollection pool = Pool(4, 1);
		Cube8(new Vector3(0, 4, 0), pool, 0);
		int removed = 0;
		// Passes true to include inactive objects, because the pooled bullets are still inactive
		// when the handlers are attached.
		foreach (BulletBossBullet b in pool.GetComponentsInChildren<BulletBossBullet>(true))
		{
			b.bulletRemoved += x => removed++;
		}
		// Eight frames reach beat 0, the cube's only beat.
		Host.Step(8);
		List<BulletBossBullet> spray = Flying(pool);
		Assert.Equal(4, spray.Count);
		List<float> xs = spray.ConvertAll(b => b.GetVelocity().normalized.x);
		xs.Sort();
		// The sorted x parts of the four directions, -0.71, -0.29, 0.29 and 0.71, form a fan that
		// is symmetric about straight down.
		Assert.Equal(new[] { -0.71f, -0.29f, 0.29f, 0.71f }, xs.ConvertAll(x => (float)System.Math.Round(x, 2)));
		Assert.True(spray.TrueForAll(b => b.GetVelocity().y < 0));

		Host.Step(30);
		Assert.True(player.IsDead());
		// The player is dead after 30 frames, but no bullet has reached the end of its life yet.
		Assert.Equal(0, removed);
		Host.Step(25);
		// Twenty-five frames later all four bullets have been removed, so the lifeTime of 1 ran
		// out between the two checks.
		Assert.Equal(4, removed);
		Assert.Empty(Flying(pool));
	}

	[Fact]
	public void SequenceFiresOneCube8ABeatThenTheCube4sTwoAtATime()
	{
		// Puts the player at x 40, out of the bullets' way.
		Player(40);
		// A lifeTime of 5 keeps every bullet in flight through the 75 frames the test counts over.
		BulletCollection pool = Pool(16, 5);
		GameObject go = new GameObject("Sequence");
		go.AddComponent<BeatListener>().beatIds = new List<int> { 0, 4, 8, 12 };
		BulletBossSequence sequence = go.AddComponent<BulletBossSequence>();
		// The Cube8s are given no beats of their own, so they fire only when the sequence fires
		// them.
		sequence.bossCubes8 = new List<BossCube8> { Cube8(new Vector3(-2, 4, 0), pool), Cube8(new Vector3(2, 4, 0), pool) };
		sequence.bossCubes4 = new List<BossCube4>();
		for (int i = 0; i < 2; i++)
		{
			BossCube4 cube = Cube<BossCube4>(new Vector3(i, 6, 0), true);
			cube.bulletCollection = pool;
			cube.shootSound = cube.audio;
			// All three listener roles share the cube's own listener, which has no beats.
			cube.evolvedShootBeatListener = cube.explodeListener = cube.moveListener = cube.GetComponent<BeatListener>();
			sequence.bossCubes4.Add(cube);
		}
		int[] flying = new int[3];
		for (int shot = 0; shot < 3; shot++)
		{
			Host.Step(25);
			flying[shot] = Flying(pool).Count;
		}
		// Each 25-frame step passes one sequence beat, and each beat adds four bullets: 4 from one
		// Cube8, then 8, then 12.
		Assert.Equal(new[] { 4, 8, 12 }, flying);

		// A reset cube hands its bullets back to the pool.
		sequence.bossCubes8[0].Reset();
		// Resetting the first Cube8 returns its four bullets, taking the count from 12 to 8.
		Assert.Equal(8, Flying(pool).Count);
	}

	static T Gfx<T>(BossCube cube) where T : BossGfx
	{
		GameObject go = new GameObject(typeof(T).Name);
		// The Animation carries a one-second clip named split.
		go.AddComponent<Animation>().clip = new AnimationClip { name = "split", length = 1 };
		return go.AddComponent<T>();
	}

	[Fact]
	public void HitCubesEvolveThroughTheirGfxAndBombsSplitIntoBullets()
	{
		Player(40);
		// The pool has 12 bullets with a lifeTime of 1, plus one bomb for the evolved Cube4.
		BulletCollection pool = Pool(12, 1, 1);
		BossCube16 cube16 = Cube<BossCube16>(new Vector3(0, 5, 0), true);
		cube16.bulletCollection = pool;
		cube16.shootSound = cube16.audio;
		// Both spawn points are the cube's own object.
		cube16.leftPos = cube16.rightPos = cube16.gameObject;
		B16To8Gfx gfx16 = Gfx<B16To8Gfx>(cube16);
		gfx16.bossCube = cube16;
		gfx16.leftChild = Block(Vector3.zero, true, gfx16.gameObject);
		gfx16.rightChild = Block(Vector3.zero, true, gfx16.gameObject);
		gfx16.targetBigForm = gfx16.copyBigForm = Block(Vector3.zero, true, gfx16.gameObject);
		gfx16.spreadDistance = 2;
		gfx16.spreadSpeed = 4;

		BossCube8 cube8 = Cube8(new Vector3(0, 5, 0), pool);
		// Starts inactive. The hit on the 16-cube is what brings it in at the spawn point (-2, 4).
		cube8.startActive = false;
		cube8.spawnPosTransform = new GameObject("Spawn8").transform;
		cube8.spawnPosTransform.position = new Vector3(-2, 4, 0);
		B8To4Gfx gfx8 = Gfx<B8To4Gfx>(cube8);
		cube8.gfx = gfx8;
		gfx8.bossCube = cube8;
		gfx8.previousBossGfx = gfx16;
		gfx8.startPos = cube8.spawnPosTransform;
		gfx8.disableThisDuringTransform = gfx8.leftChild = gfx8.rightChild = Block(Vector3.zero, true, gfx8.gameObject);
		gfx8.leftCubeCopy = gfx8.rightCubeCopy = Block(Vector3.zero, true, gfx8.gameObject);

		BossCube4 cube4 = Cube<BossCube4>(new Vector3(0, 5, 0), false, 0);
		cube4.bulletCollection = pool;
		cube4.shootSound = cube4.evolvedShootSound = cube4.audio;
		cube4.previousBossGfx = gfx8;
		cube4.startPosTransform = cube4.leftEvolvedBoundary = cube4.rightEvolvedBoundary = new GameObject("Spawn4").transform;
		// The z of 1 is dropped when the cube takes this spot, as the check for (-3, 3, 0) shows.
		cube4.startPosTransform.position = new Vector3(-3, 3, 1);
		cube4.evolvedShootBeatListener = cube4.GetComponent<BeatListener>();
		cube4.explodeListener = cube4.moveListener = cube4.gameObject.AddComponent<BeatListener>();
		// Only the explode listener fires on beat 8. The shoot listener keeps the cube's beat 0.
		cube4.explodeListener.beatIds = new List<int> { 8 };
		int evolved = 0;
		cube4.evolvedEvent += c => evolved++;

		// The level's killer material does not cover the cube's own hit fade from black to white.
		Globals.killerColorChangeSystem.killerMaterial = new Material((Shader)null);
		Host.Step(2);
		cube16.LaserHit(null);
		// The laser hit makes the 16-cube fire eight bullets at once.
		Assert.Equal(8, Flying(pool).Count);
		Host.Step(15);
		// Fifteen frames in, the cube's own material is partway through its fade, with red near
		// 0.6.
		Assert.Equal(0.6f, cube16.GetUniqueMaterial().color.r, 1);
		Host.Step(105);
		Assert.False(cube16.gameObject.activeSelf);
		Assert.True(cube8.IsStarted());
		Assert.Equal(new Vector3(-2, 4, 0), cube8.transform.position);
		// The left child has spread out by the gfx's spreadDistance of 2.
		Assert.Equal(-2, gfx16.leftChild.transform.position.x, 1);

		cube8.LaserHit(null);
		Host.Step(100);
		Assert.False(cube8.gameObject.activeSelf);
		Assert.True(cube4.gameObject.activeSelf);
		// The Cube4 appears at (-3, 3, 0) after the Cube8 is hit.
		Assert.Equal(new Vector3(-3, 3, 0), cube4.transform.position);

		cube4.Evolve();
		// Evolve raises evolvedEvent once, straight away.
		Assert.Equal(1, evolved);
		BulletBomb bomb = pool.bulletBombsParent.GetComponentInChildren<BulletBomb>();
		// Waits for the pooled bomb to come into play, then for it to leave play again.
		StepUntil(() => bomb.IsBulletActive());
		StepUntil(() => !bomb.IsBulletActive());
		Assert.Equal(6, Flying(pool).Count);
		// Six bullets are in flight after the bomb leaves play, and three of them are moving up.
		Assert.Equal(3, Flying(pool).FindAll(b => b.GetVelocity().y > 0).Count);
	}
}
