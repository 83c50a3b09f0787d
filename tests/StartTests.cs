using UnityEngine;
using Xunit;

public class StartTests
{
	public StartTests()
	{
		Scenes.Reset();
	}

	[Fact]
	public void ExampleLevelRunsCollectsTheKeySavesDiesAndRespawns()
	{
		MyCharacterController player = Level.Build();
		int deaths = 0;
		player.Killed += () => deaths++;
		Input.SetKey(KeyCode.RightArrow, true);
		Host.RunSeconds(4f);

		// Death lives on the player, where PlayerAudio and TitleScreen look for it.
		Assert.Same(Globals.death, player.GetComponent<Death>());
		Assert.Single(player.GetCurrentKeys());
		Assert.Equal(1, Globals.levelsManager.GetCurrentCheckPoint());
		Assert.Equal(1, deaths);
		// Back at the savepoint (x 10) after the killer at x 16.
		Assert.InRange(player.transform.position.x, 10, 15);
	}

	[Fact]
	public void AnUnknownKeyEndsTheStartWithAnError()
	{
		Assert.Equal(2, Program.Main(new[] { "right=1", "up=2" }));
	}
}
