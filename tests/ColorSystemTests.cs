/*
 * Checks that expanding a colour sphere drives the block material's shader values while it grows,
 * and that the system's current block colour changes only once the expansion ends. It also checks
 * that the tunnel block's own copy of that material follows the same values, including the death
 * value set afterwards. The constructor resets the scenes, and xUnit builds a new instance for
 * every test, so each test starts from an empty scene.
 */
using UnityEngine;
using Xunit;

public class ColorSystemTests
{
	public ColorSystemTests()
	{
		Scenes.Reset();
	}

	/// A sphere's centre, radius and colour land under _Center, _Radius and _Color2 and reach the
	/// copy that a FlyScrolling tunnel gives its block; death sets _Death and leaves the colours.
	[Fact]
	public void ExpandedSphereRecoloursTheBlocksAndReachesTheTunnelCopiesAndDeathSetsItsValue()
	{
		Material blocks = new Material((Shader)null) { name = "blocks", color = Color.white };
		Material red = new Material((Shader)null) { color = Color.red };
		ColorChangeSystem system = new GameObject("ColorSystem").AddComponent<ColorChangeSystem>();
		system.blockMaterial = blocks;

		GameObject sphereObject = new GameObject("ColorSphere");
		sphereObject.transform.position = new Vector3(3, 2, 0);
		GameObject changeObject = new GameObject("Change");
		changeObject.transform.parent = sphereObject.transform;
		ColorChange change = changeObject.AddComponent<ColorChange>();
		change.sharedMaterial = blocks;
		change.targetColorMaterial = red;
		ColorSphere sphere = sphereObject.AddComponent<ColorSphere>();
		// The beat layer is set to -1 as the sphere needs it for this test.
		sphere.beatLayer = -1;
		// The radius rises linearly from 0 to 20 over one second. At the 0.5 s check it is about
		// 10, well inside the asserted 1 to 20.
		sphere.expandCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 20));

		// The tunnel: its block's material is a copy of the level's block material.
		MyCharacterController player = Scenes.Player(new Vector3(0, 0.1f, 0));
		GameObject visual = new GameObject("Visual");
		// The object is inactive, so FloatZone and VisualShapes get no Awake or Update and only
		// serve as references.
		visual.SetActive(false);
		player.visualPlayer = visual.AddComponent<VisualShapes>();
		FloatZone zone = visual.AddComponent<FloatZone>();
		GameObject cam = new GameObject("Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The camera script is disabled, so its Update never moves the camera.
		cam.AddComponent<CameraScript>().enabled = false;
		GameObject tunnel = new GameObject("Fly");
		tunnel.AddComponent<MeshRenderer>();
		FlyScrolling fly = tunnel.AddComponent<FlyScrolling>();
		fly.colorSphere = sphere;
		fly.floatZone = zone;
		fly.tunnelTopPos = new GameObject("Top").transform;
		fly.tunnelTopPos.position = new Vector3(0, 50, 0);
		fly.scrollingBlocksParent = new GameObject("Blocks").transform;
		GameObject block = new GameObject("Block");
		block.transform.parent = fly.scrollingBlocksParent;
		block.AddComponent<MeshRenderer>().sharedMaterial = blocks;

		// Two frames let every component start before the sphere expands, and the colour is still
		// white.
		Host.Step(2);
		Assert.Equal(Color.white, system.GetCurrentBlockColor());
		sphere.StartExpand();
		Host.RunSeconds(0.5f);
		Assert.InRange(blocks.GetFloat("_Radius"), 1, 20);
		Assert.Equal(new Vector4(3, 2, 0, 0), blocks.GetVector("_Center"));
		Assert.Equal(Color.red, blocks.GetColor("_Color2"));
		// The block's renderer now holds a different material from the shared one. That copy must
		// still mirror the radius and colour.
		Material copy = block.renderer.sharedMaterial;
		Assert.NotSame(blocks, copy);
		Assert.Equal(blocks.GetFloat("_Radius"), copy.GetFloat("_Radius"));
		Assert.Equal(Color.red, copy.GetColor("_Color2"));
		Assert.Equal(Color.white, system.GetCurrentBlockColor());
		// This brings the total to 1.1 s, past the curve's one-second end. The colour is committed
		// and the radius drops back to 0.
		Host.RunSeconds(0.6f);
		Assert.Equal(Color.red, system.GetCurrentBlockColor());
		Assert.Equal(Color.red, blocks.color);
		Assert.Equal(0, blocks.GetFloat("_Radius"));
		Assert.Equal(sphere, system.GetPreviousColorSphere());

		// The material is registered for death updates. The asserted value then appears on the
		// tunnel copy a frame later.
		system.AddDeathUpdateMaterial(blocks);
		system.UpdateDeathValue(80);
		Host.Step(1);
		Assert.Equal(80, copy.GetFloat("_Death"));
		Assert.Equal(Color.red, blocks.color);
	}
}
