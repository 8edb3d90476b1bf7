/*
 * Drives the scene that Scene.Build makes through the Play helpers, one Engine.deltaTime frame at
 * a time. It checks the game's rules from public fields, label texts, found objects and one
 * private field read by reflection. Engine state is static, so each test rebuilds the scene first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests {
	const int Green = 0, Red = 1, Yellow = 2;

	[Fact]
	public void TiltSteersAlongTheWallTopsAndOffTheEdgeTheRunnerFallsAndBlowsUp () {
		FreeRunner game = Play.Start();
		Play.Run(5);
		Transform runner = game.userPlayer.transform;
		// At speed 10, full tilt moves the runner 0.2 units a frame, so one second of 50 frames
		// carries it 10 units along x while it stays at y = 1.
		Input.acceleration = new Vector3(1, 0, 0);
		Play.Run(1);
		Assert.InRange(runner.position.x, 9f, 11f);
		Assert.Equal(1f, runner.position.y);
		Input.acceleration = new Vector3(-1, 0, 0);
		// Two seconds of opposite tilt carry it 20 units back, off the maze.
		Play.Run(2);
		Assert.True(runner.position.y < 0);
		Play.Run(6);
		Assert.True(game.userPlayer == null);
		Assert.NotNull(GameObject.Find("Explosion(Clone)"));
	}

	[Fact]
	public void MeteorsStrikeWallBlocksAndLeaveGemsThatRiseOntoTheBlockTop () {
		FreeRunner game = Play.StartParked(7.1f);
		Assert.Equal(1, game.METEOR);
		Vector3 aim = GameObject.Find("Meteor(Clone)").GetComponent<MeteorStrike>().aimPoint;
		RaycastHit hit;
		Assert.True(Physics.Raycast(new Ray(aim + Vector3.up * 5, Vector3.down), out hit));
		Play.Run(6);
		Transform gem = GameObject.Find("Gem(Clone)").transform;
		Assert.InRange(gem.position.x - aim.x, -0.5f, 0.5f);
		Assert.InRange(gem.position.z - aim.z, -0.5f, 0.5f);
		Assert.InRange(gem.position.y, 1f, 2f);
		Assert.True(Physics.Raycast(new Ray(gem.position, Vector3.down), out hit));
		game.METEOR = 10;
		Play.Run(3);
		Assert.Equal(10, game.METEOR);
		Assert.Single(Engine.objects, o => o.name == "BonusGem(Clone)");
	}

	[Fact]
	public void GreenAndYellowGemsScoreAndATakenGemGoesAfterEightSeconds () {
		FreeRunner game = Play.StartParked(14);
		GearPoints gem = Play.Gem("Gem(Clone)");
		Assert.Equal(2.5f, gem.waitTime);
		Play.Take(gem, Green);
		Assert.Equal("10", Play.Text(game.freeRunnerScoreLable));
		Assert.Equal(1, game.gears);
		Assert.False(gem.GetComponent<BoxCollider>().enabled);
		Assert.False(gem.GetComponent<MeshRenderer>().enabled);
		// Take already ran one frame, so 7.9 more seconds leave the gem in place and 0.2 more pass
		// the eight-second mark.
		Play.Run(7.9f);
		Assert.False(gem == null);
		Play.Run(0.2f);
		Assert.True(gem == null);
		Play.Take(Play.Gem("BonusGem(Clone)"), Yellow);
		// A yellow gem adds 50 to the green's 10.
		Assert.Equal("60", Play.Text(game.freeRunnerScoreLable));
		Assert.Equal(1, game.spawnCount);
	}

	[Fact]
	public void GreenGemWithNothingUnderItVanishesAtItsColourChange () {
		Play.StartParked(14);
		GearPoints gem = Play.Gem("Gem(Clone)");
		gem.renderer.material = gem.gemMaterial[Green];
		gem.transform.position = new Vector3(-10, 0, -10);
		Play.Run(2.6f);
		Assert.True(gem == null);
	}

	[Fact]
	public void RedGemArmsBlowUpThatBlowsTheRunnerUpAfterTenSeconds () {
		FreeRunner game = Play.StartParked(14);
		Play.Take(Play.Gem("Gem(Clone)"), Red);
		Assert.True(game.userPlayer.GetComponent<BlowUp>().startCount);
		// BlowUp counts its tenth second between 9.8 and 10.3 seconds after the take.
		Play.Run(9.8f);
		Assert.False(game.userPlayer == null);
		Play.Run(0.5f);
		Assert.True(game.userPlayer == null);
	}

	[Fact]
	public void SecondRedGemDisarmsBlowUpAndItsCountStartsAgain () {
		FreeRunner game = Play.StartParked(14);
		BlowUp blowUp = game.userPlayer.GetComponent<BlowUp>();
		Play.Take(Play.Gem("Gem(Clone)"), Red);
		Play.Run(5);
		Play.Take(Play.Gem("BonusGem(Clone)"), Red);
		Assert.False(blowUp.startCount);
		Assert.Equal(0, blowUp.seconds);
		// Five seconds before and six after add up to eleven, past ten, so an unreset count would
		// have fired.
		Play.Run(6);
		Assert.False(blowUp == null);
	}

	[Fact]
	public void ScoreOfFiftyTimesTheLevelBuildsTheNextLevel () {
		FreeRunner game = Play.Start();
		Play.Run(5);
		GameObject directory = GameObject.Find("FreeRunnerDirectory"), runner = game.userPlayer;
		// On level 1 a score of 50 meets the fifty-times-level mark; the next frame removes the
		// directory and runner and builds level 2 with METEOR back at 0.
		game.freeRunnerScoreLable.GetComponent<UILabel>().text = "50";
		Engine.Frame();
		Assert.True(directory == null && runner == null);
		Assert.Equal(2, game.level);
		Assert.Equal(0, game.METEOR);
		Play.Run(5);
		Assert.True(game.userPlayer.GetComponent<AndroidFreeRunnerController>().enabled);
		// A fresh maze's cells sum to its wall count, which must equal the built level's private
		// blocks list, so the count cannot vary between mazes.
		int walls = game.CreateMaze().Cast<int>().Sum();
		List<Vector3> blocks = (List<Vector3>)typeof(FreeRunner).GetField("blocks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
		Assert.Equal(walls, blocks.Count);
	}

	[Fact]
	public void LevelSixEndsTheTrialAndBlowsTheRunnerUp () {
		FreeRunner game = Play.Start();
		// Scores 50 to 250, one a frame, meet 50 times each level from 1 to 5, leaving level 6.
		for (int score = 50; score <= 250; score += 50) {
			game.freeRunnerScoreLable.GetComponent<UILabel>().text = score.ToString();
			Engine.Frame();
		}
		Assert.Equal(6, game.level);
		Assert.Equal("Trial Up Please Purchase", Play.Text(game.startCount));
		Assert.True(game.countDownMenu.active);
		Assert.True(game.userPlayer == null);
	}

	[Fact]
	public void FiveSecondsAfterTheBlowUpTheGameOverMenuShowsTheCounts () {
		FreeRunner game = Play.Start();
		Play.Run(5);
		game.freeRunnerScoreLable.GetComponent<UILabel>().text = "40";
		game.gears = 3;
		// With 40 points and 3 gems set, the runner is dropped to y = -101; 5.1 seconds cover the
		// wait before the game-over menu.
		game.userPlayer.transform.position = new Vector3(0, -101, 0);
		Play.Run(5.1f);
		Assert.True(game.gameOverMenu.active && game.menu.active);
		Assert.Equal("40", Play.Text(game.finalScoreCount));
		Assert.EndsWith("Levels Completed : 0", Play.Text(game.levelCountMenu));
		Assert.EndsWith("Total Gems Collected : 3", Play.Text(game.gearCountMenu));
		Assert.Equal("Yellow Gems Collected : 0", Play.Text(game.spawnCountMenu));
	}

	[Fact]
	public void PopupListsTheLanguagesAndPickingOneMakesItCurrent () {
		Scene.Build();
		// A null entry and an asset named Deutsch join the first loaded language; the popup must
		// skip the null and list English first.
		Localization.instance.languages = new[] { null, Localization.instance.languages[0], new TextAsset { name = "Deutsch" } };
		Engine.Frame();
		UIPopupList list = GameObject.Find("Language").GetComponent<UIPopupList>();
		Assert.Equal(new[] { "English", "Deutsch" }, list.items);
		list.value = "Deutsch";
		Assert.Equal("Deutsch", Localization.instance.currentLanguage);
	}
}
