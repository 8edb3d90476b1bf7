// The start: builds the scene, turns typed actions into taps and tilts, runs frames and prints what the screen shows.
// Actions, one a line: click NAME, tilt X Y, pick NAME ITEM, wait SECONDS.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Example {
	static Dictionary<UILabel, string> shown = new Dictionary<UILabel, string>();

	public static void Main (string[] args) {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scene.Build(args.Length > 0 ? args[0] : null);
		if (args.Length > 1) PlayerPrefs.SetString("playerName", args[1]);
		Engine.Frame();
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && !Act(words)) Console.WriteLine("cannot carry out: " + line);
			Report();
		}
	}

	static bool Act (string[] words) {
		GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
		float x, y;
		switch (words[0]) {
		case "click":
			if (target == null) return false;
			target.SendMessage("OnClick");
			return true;
		case "tilt":
			if (words.Length != 3 || !float.TryParse(words[1], out x) || !float.TryParse(words[2], out y)) return false;
			Input.acceleration = new Vector3(x, y, 0);
			return true;
		case "pick":
			UIPopupList list = target == null ? null : target.GetComponent<UIPopupList>();
			string item = string.Join(" ", words, 2, words.Length - 2);
			if (list == null || !list.items.Contains(item)) return false;
			list.value = item;
			Console.WriteLine("Language: " + Localization.instance.currentLanguage);
			return true;
		case "wait":
			if (words.Length != 2 || !float.TryParse(words[1], out x)) return false;
			for (int frame = (int)Math.Round(x / Engine.deltaTime); frame > 0; frame--) {
				Engine.Frame();
				Report();
			}
			return true;
		}
		return false;
	}

	// A label shows its text while it is enabled on an active object; a line is printed whenever that changes.
	static void Report () {
		foreach (GameObject o in Engine.objects.ToArray()) {
			UILabel label = o.GetComponent<UILabel>();
			if (label == null) continue;
			string text = label.enabled && o.active ? label.text : "";
			string before;
			shown.TryGetValue(label, out before);
			if (text == (before ?? "")) continue;
			shown[label] = text;
			Console.WriteLine("[{0:0.00}] {1}/{2}: {3}", Time.time, o.transform.parent.name, o.name, text);
		}
	}
}
