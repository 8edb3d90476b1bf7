// The scene that Unity would load: the game's objects, the prefabs and the fields that the editor would wire.
using System.Linq;
using UnityEngine;

public static class Scene {
	/// <summary>
	/// Engine.Reset comes first, so each call (and every test makes one) starts from an empty
	/// scene, zero time and no tilt. A null scoresUrl keeps whatever address the two score scripts
	/// already hold.
	/// </summary>
	public static void Build (string scoresUrl = null) {
		Engine.Reset();
		Material gearMat = new Material { name = "Gear" };
		// Player, meteor, label, explosion, spawn point and gems are prefabs. They are left out of
		// Engine.objects, so Find, frames and physics skip them until Instantiate makes a copy,
		// which joins the scene.
		GameObject player = Prefab("Player");
		player.tag = "MyPlayer";
		player.AddComponent<BoxCollider>();
		player.AddComponent<AudioListener>();
		player.AddComponent<BlowUp>();
		// The controller starts disabled, and Clone copies that flag, so a copy ignores tilt until
		// its script is enabled.
		player.AddComponent<AndroidFreeRunnerController>().enabled = false;
		GameObject meteor = Prefab("Meteor");
		MeteorStrike strike = meteor.AddComponent<MeteorStrike>();
		strike.gem = Gem("Gem", gearMat).transform;
		strike.meteorSpeed = 3;
		meteor.AddComponent<AudioSource>();
		// A trigger, since the engine reports touches only for pairs where at least one collider
		// is a trigger.
		meteor.AddComponent<BoxCollider>().isTrigger = true;
		GameObject label = Prefab("Label");
		label.tag = "Label";
		label.AddComponent<UILabel>();

		GameObject game = new GameObject("FreeRunner");
		FreeRunner freeRunner = game.AddComponent<FreeRunner>();
		// Disabled, so Engine.Frame neither starts nor updates the game until it is enabled.
		freeRunner.enabled = false;
		game.AddComponent<AudioSource>();
		game.AddComponent<AudioListener>();
		freeRunner.width = freeRunner.height = 21;
		freeRunner.brick = new Material { name = "Brick" };
		freeRunner.gearMat = gearMat;
		freeRunner.player = player.transform;
		freeRunner.meteorPrefab = meteor.transform;
		freeRunner.gemBonusPrefab = Gem("BonusGem", gearMat).transform;
		freeRunner.explosion = Prefab("Explosion").transform;
		freeRunner.spawnStart = Prefab("SpawnStart").transform;

		GameObject menuCamera = freeRunner.menuCamera = new GameObject("MenuCamera");
		menuCamera.AddComponent<Camera>();
		menuCamera.AddComponent<AudioListener>();

		GameObject menu = freeRunner.menu = new GameObject("Menu");
		Child("Start", menu).AddComponent<StartGame>().startGame = game;
		GameObject highScores = Child("HighScores", menu);
		FreeRunnerHighScores table = highScores.AddComponent<FreeRunnerHighScores>();
		table.playersTable = Child<UITable>("Players", highScores);
		table.levelTable = Child<UITable>("Levels", highScores);
		table.highScoreTable = Child<UITable>("Scores", highScores);
		table.freeRunnerLabel = label;
		table.lines = new string[0];
		Child("Language", menu).AddComponent<LanguageSelection>();
		// The component's Awake runs inside AddComponent and sets Localization.instance before the
		// languages are assigned. The languages are the text assets under Resources/Localization,
		// in name order.
		menu.AddComponent<Localization>().languages = Resources.LoadAll("Localization", typeof(TextAsset)).Cast<TextAsset>().ToArray();

		GameObject countDownMenu = freeRunner.countDownMenu = new GameObject("CountDownMenu");
		GameObject countDown = freeRunner.startCount = Child<UILabel>("CountDown", countDownMenu);
		// Deactivated after its child is added: a child is active only while its parent is, so the
		// countdown label is hidden from Find, from frames and from the example's report.
		countDownMenu.SetActive(false);

		GameObject scoreMenu = freeRunner.FreeRunnerScoreMenu = new GameObject("ScoreMenu");
		scoreMenu.AddComponent<UIPanel>();
		GameObject score = freeRunner.freeRunnerScoreLable = Child<UILabel>("Score", scoreMenu);
		score.GetComponent<UILabel>().text = "0";
		// Disabled, so the example reports this label as empty even though its text is 0.
		score.GetComponent<UILabel>().enabled = false;
		scoreMenu.SetActive(false);

		GameObject gameOverMenu = freeRunner.gameOverMenu = new GameObject("GameOverMenu");
		freeRunner.finalScoreCount = Child<UILabel>("FinalScore", gameOverMenu);
		freeRunner.levelCountMenu = Child<UILabel>("LevelsCompleted", gameOverMenu);
		freeRunner.gearCountMenu = Child<UILabel>("TotalGems", gameOverMenu);
		freeRunner.spawnCountMenu = Child<UILabel>("YellowGems", gameOverMenu);
		GameObject button = Child("Retry", gameOverMenu);
		button.AddComponent<AudioSource>();
		Retry retry = button.AddComponent<Retry>();
		retry.level = game;
		retry.score = freeRunner.finalScoreCount;
		retry.FreeRunnerScoreMenu = scoreMenu;
		retry.gameOverMenu = gameOverMenu;
		retry.freeRunnerScoreLable = score;
		retry.menuCamera = menuCamera;
		retry.countDownLabel = countDown;
		retry.countDownMenu = countDownMenu;
		gameOverMenu.SetActive(false);
		if (scoresUrl != null) retry.scoresUrl = table.scoresUrl = scoresUrl;
	}

	static GameObject Prefab (string name) {
		GameObject prefab = new GameObject(name);
		Engine.Asset(prefab);
		return prefab;
	}

	/// <summary>
	/// Gems and bonus gems share the gear material with FreeRunner.gearMat. Their trigger collider
	/// lets the runner's plain box collider touch them.
	/// </summary>
	static GameObject Gem (string name, Material gearMat) {
		GameObject gem = Prefab(name);
		gem.AddComponent<GearPoints>();
		gem.AddComponent<MeshRenderer>().sharedMaterial = gearMat;
		gem.AddComponent<BoxCollider>().isTrigger = true;
		gem.AddComponent<AudioSource>();
		return gem;
	}

	/// <summary>
	/// Parenting keeps the world position, so a new child sits at the origin whatever its parent's
	/// position.
	/// </summary>
	static GameObject Child (string name, GameObject parent) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// Returns the child object rather than the new component.
	/// </summary>
	static GameObject Child<T> (string name, GameObject parent) where T : Component {
		GameObject child = Child(name, parent);
		child.AddComponent<T>();
		return child;
	}
}
