// Builds the example's level from the game's classes: the global objects, a camera, the
// player with his visual, a floor, the spawn point and a savepoint, a beat block, a killer and
// a key. Art and sound are plain placeholders.
using System.Collections.Generic;
using UnityEngine;

public static class Level
{
	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.localScale = size;
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		return go;
	}

	static T Beats<T>(GameObject go, int length, params int[] ids) where T : BeatListener
	{
		T listener = go.AddComponent<T>();
		listener.beatLength = length;
		listener.beatIds = new List<int>(ids);
		return listener;
	}

	/// The player as the game joins him: a rigidbody with the controller, the collider on the
	/// first child and the shapes visual under it. Death is added to him in Build.
	static MyCharacterController Player()
	{
		GameObject go = new GameObject("Player");
		go.AddComponent<Rigidbody>();
		Box("Body", Vector3.zero, Vector3.one, false).transform.parent = go.transform;
		GameObject visual = new GameObject("Visual");
		visual.SetActive(false);
		visual.transform.parent = go.transform;
		VisualShapes shapes = visual.AddComponent<VisualShapes>();
		// One shape for each slot: VisualShapes.Awake inits every slot, and Init runs once a shape.
		PlayerShapeAnimation[] morphs = new PlayerShapeAnimation[10];
		for (int i = 0; i < morphs.Length; i++)
		{
			GameObject shape = Box("Shape" + i, Vector3.zero, Vector3.one, false);
			Object.Destroy(shape.collider);
			shape.AddComponent<Animation>().clip = new AnimationClip { name = "morph" };
			shape.transform.parent = visual.transform;
			morphs[i] = shape.AddComponent<PlayerShapeAnimation>();
		}
		shapes.jumpFromCircle = morphs[0];
		shapes.jumpFromSquare = morphs[1];
		shapes.landRun = morphs[2];
		shapes.landStand = morphs[3];
		shapes.runLeft = morphs[4];
		shapes.runRight = morphs[5];
		shapes.stopLeft = morphs[6];
		shapes.stopRight = morphs[7];
		shapes.idle = morphs[8];
		shapes.idleCircle = morphs[9];
		visual.SetActive(true);
		return go.AddComponent<MyCharacterController>();
	}

	public static MyCharacterController Build()
	{
		MyCharacterController player = Player();
		GameObject cameraObject = new GameObject("Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		CameraScript follow = cameraObject.AddComponent<CameraScript>();
		follow.targetObject = player.gameObject;
		follow.defaultOffset = new Vector3(0, 2, 10);
		Box("Overlay", Vector3.zero, Vector3.one, true).transform.parent = cameraObject.transform;
		cameraObject.AddComponent<ScreenColor>();

		GameObject levels = new GameObject("Levels");
		GameObject spawn = Box("SpawnPoint", new Vector3(0, 0, 0), Vector3.one, true);
		spawn.transform.parent = levels.transform;
		SpawnPoint spawnPoint = spawn.AddComponent<SpawnPoint>();
		spawnPoint.blackScreen = Box("BlackScreen", Vector3.zero, Vector3.one, true).renderer;
		spawnPoint.invisibleFloor = Box("InvisibleFloor", new Vector3(0, -0.5f, 0), new Vector3(2, 1, 1), false);
		GameObject save = Box("Savepoint", new Vector3(10, 1, 0), new Vector3(1, 4, 1), true);
		save.transform.parent = levels.transform;
		save.AddComponent<Savepoint>();

		GameObject globals = new GameObject("Globals");
		globals.AddComponent<Globals>();
		AudioSource loop = globals.AddComponent<AudioSource>();
		loop.playOnAwake = false;
		loop.loop = true;
		loop.clip = AudioClip.Create("masterLoop", 44100 * 8, 1, 44100, false, false);
		GlobalBeatMaster beatMaster = globals.AddComponent<GlobalBeatMaster>();
		beatMaster.masterLoop = loop;
		beatMaster.musicLayers = new List<GameObject>();
		beatMaster.startBeatTime = 0.5f;
		globals.AddComponent<ColorChangeSystem>().blockMaterial = new Material((Shader)null);
		globals.AddComponent<LevelsManager>();
		player.gameObject.AddComponent<Death>();

		Box("Floor", new Vector3(10, -1, 0), new Vector3(60, 1, 1), false);

		// Solid and deadly on beats 0 to 7 of each bar, off on 8 to 15.
		GameObject block = Box("BeatBlock", new Vector3(6, 3, 0), new Vector3(2, 1, 1), false);
		Beats<BeatListener>(block, 8, 0);
		block.AddComponent<BeatBlock>();

		Box("Killer", new Vector3(16, 0, 0), new Vector3(1, 1, 1), true).AddComponent<Killer>();

		GameObject key = Box("Key", new Vector3(8, 0.5f, 0), new Vector3(0.5f, 0.5f, 0.5f), true);
		Key k = key.AddComponent<Key>();
		k.collectedLoopSound = new GameObject("KeyLoop");
		k.collectedLoopSound.AddComponent<AudioSource>();
		k.pickUpSound = key.AddComponent<AudioSource>();
		k.gfxRotationNode = new GameObject("Rotation");
		k.saveRotationNode = new GameObject("SaveRotation");
		k.saveRotationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		k.gfxColorNode = new GameObject("Color");
		k.gfxAuraNode = Box("Aura", key.transform.position, Vector3.one, true);
		foreach (GameObject node in new[] { k.gfxRotationNode, k.saveRotationNode, k.gfxColorNode, k.gfxAuraNode })
		{
			node.transform.parent = key.transform;
		}
		return player;
	}
}
