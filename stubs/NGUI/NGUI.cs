// Stand-in for the NGUI 3 library: the members that src/ calls, in the global namespace as in NGUI. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text = "";
}

public class UIPanel : MonoBehaviour {
	public float alpha = 1f;
}

public class UITable : MonoBehaviour {
	public bool sorted;
	public bool repositionNow;

	// Lays the children out top to bottom, one unit a row.
	void Update () {
		if (!repositionNow) return;
		repositionNow = false;
		List<Transform> rows = new List<Transform>();
		foreach (Transform child in transform) rows.Add(child);
		if (sorted) rows.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < rows.Count; i++) rows[i].position = transform.position + Vector3.down * i;
	}
}

public class UIPopupList : MonoBehaviour {
	public static UIPopupList current;
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue;

	public string value {
		get { return mValue; }
		set {
			if (mValue == value) return;
			mValue = value;
			current = this;
			foreach (EventDelegate del in onChange) del.callback();
		}
	}
}

public class EventDelegate {
	public delegate void Callback ();
	internal Callback callback;

	public static void Add (List<EventDelegate> list, Callback callback) { list.Add(new EventDelegate { callback = callback }); }
}

public static class NGUITools {
	public static GameObject AddChild (GameObject parent, GameObject prefab) {
		// Keeps the prefab's rotation and scale, where NGUI resets the child's local rotation and
		// scale and copies the parent's layer.
		GameObject child = (GameObject)Object.Instantiate(prefab, parent.transform.position, prefab.transform.rotation);
		child.transform.parent = parent.transform;
		return child;
	}
}

public class Localization : MonoBehaviour {
	public static Localization instance;
	public TextAsset[] languages;
	string mLanguage;

	void Awake () {
		instance = this;
	}

	public string currentLanguage {
		get { return mLanguage; }
		set {
			foreach (TextAsset asset in languages) {
				if (asset != null && asset.name == value) mLanguage = value;
			}
		}
	}
}
