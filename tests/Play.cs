using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Taps and frames as the example gives them, on the scene that it builds.
static class Play {
	public static FreeRunner Start () {
		Scene.Build();
		GameObject.Find("Start").SendMessage("OnClick");
		Engine.Frame();
		return FreeRunner.Instance;
	}

	public static void Run (float seconds, Action eachFrame = null) {
		for (int frame = (int)Math.Round(seconds / Engine.deltaTime); frame > 0; frame--) {
			Engine.Frame();
			if (eachFrame != null) eachFrame();
		}
	}

	public static string Text (GameObject label) {
		return label.GetComponent<UILabel>().text;
	}
}
