using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Taps and frames as the example gives them, on the scene that it builds.
static class Play {
	static readonly Vector3 parked = new Vector3(0, 50, 0);

	public static FreeRunner Start (string scoresUrl = null) {
		Scene.Build(scoresUrl);
		GameObject.Find("Start").SendMessage("OnClick");
		Engine.Frame();
		return FreeRunner.Instance;
	}

	// Play goes on with the runner parked above the maze, out of the way of gems that rise under it and of meteors.
	public static FreeRunner StartParked (float seconds) {
		FreeRunner game = Start();
		game.userPlayer.transform.position = parked;
		Run(seconds);
		return game;
	}

	public static void Run (float seconds, Action eachFrame = null) {
		for (int frame = (int)Math.Round(seconds / Engine.deltaTime); frame > 0; frame--) {
			Engine.Frame();
			if (eachFrame != null) eachFrame();
		}
	}

	// With its colour set and its timer stopped, the gem is lifted beside the parked runner, out of the way of other gems,
	// and the runner steps onto it and back.
	public static void Take (GearPoints gem, int colour) {
		gem.waitTime = 1000;
		gem.CancelInvoke("TextureChange");
		gem.renderer.material = gem.gemMaterial[colour];
		gem.transform.position = parked + Vector3.up * 10;
		Transform runner = FreeRunner.Instance.userPlayer.transform;
		runner.position = gem.transform.position;
		Engine.Frame();
		runner.position = parked;
	}

	public static GearPoints Gem (string name) {
		return GameObject.Find(name).GetComponent<GearPoints>();
	}

	public static string Text (GameObject label) {
		return label.GetComponent<UILabel>().text;
	}
}
