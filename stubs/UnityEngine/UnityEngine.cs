// Stand-in for the Unity engine (Unity 4-era API): the members that src/, example/ and tests/ call, doing their work plainly.
// Nothing is drawn or heard. Engine is the host's part: the scene, the frames and a reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine;

public static class Engine {
	public const float deltaTime = 0.02f;
	internal static double time;
	static int frame;
	public static List<GameObject> objects = new List<GameObject>();
	internal static List<GameObject> doomed = new List<GameObject>();
	internal static List<(MonoBehaviour owner, string name, double due)> invokes = new List<(MonoBehaviour, string, double)>();
	static List<Routine> routines = new List<Routine>();
	static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator steps;
		public double wake;
		public int frame;
	}

	public static void Reset () {
		objects.Clear();
		doomed.Clear();
		invokes.Clear();
		routines.Clear();
		touching.Clear();
		time = 0;
		frame = 0;
		Input.acceleration = Vector3.zero;
	}

	// A prefab: never updated, found or touched by physics.
	public static void Asset (GameObject prefab) {
		objects.Remove(prefab);
		foreach (Transform child in prefab.transform) Asset(child.gameObject);
	}

	public static void Frame () {
		frame++;
		time += deltaTime;
		MonoBehaviour[] scripts = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
		foreach (MonoBehaviour s in scripts) {
			if (s.enabled && s.gameObject.active && !s.started) {
				s.started = true;
				s.Call("Start");
			}
		}
		foreach (MonoBehaviour s in scripts) {
			if (s.enabled && s.gameObject.active) s.Call("Update");
		}
		foreach (var call in invokes.ToArray()) {
			if (call.due <= time + 1e-6 && invokes.Remove(call) && call.owner != null) call.owner.Call(call.name);
		}
		foreach (Routine r in routines.ToArray()) {
			if (r.owner == null || !r.owner.gameObject.active) {
				routines.Remove(r);
			} else if (r.frame < frame && r.wake <= time + 1e-6) {
				routines.Remove(r);
				Step(r);
			}
		}
		Triggers();
		foreach (GameObject o in doomed.ToArray()) Kill(o);
		doomed.Clear();
	}

	internal static void Step (Routine r) {
		try {
			if (!r.steps.MoveNext()) return;
		} catch (Exception e) {
			Console.Error.WriteLine(e);
			return;
		}
		WaitForSeconds wait = r.steps.Current as WaitForSeconds;
		r.wake = time + (wait == null ? 0 : wait.seconds);
		r.frame = frame;
		routines.Add(r);
	}

	internal static IEnumerable<Collider> Colliders () {
		return objects.Where(o => o.active).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);
	}

	static void Triggers () {
		Collider[] all = Colliders().ToArray();
		HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
		for (int i = 0; i < all.Length; i++) {
			for (int j = i + 1; j < all.Length; j++) {
				Collider a = all[i], b = all[j];
				if (!(a.isTrigger || b.isTrigger) || !a.Boxes().Any(p => b.Boxes().Any(q => Enumerable.Range(0, 3).All(k => Math.Abs(p.c[k] - q.c[k]) * 2 < p.s[k] + q.s[k])))) continue;
				now.Add((a, b));
				if (touching.Contains((a, b))) continue;
				a.gameObject.SendMessage("OnTriggerEnter", b);
				b.gameObject.SendMessage("OnTriggerEnter", a);
			}
		}
		touching = now;
	}

	static void Kill (GameObject o) {
		if (o == null) return;
		foreach (Transform child in o.transform.children.ToArray()) Kill(child.gameObject);
		o.transform.parent = null;
		o.dead = true;
		foreach (Component c in o.components) c.dead = true;
		objects.Remove(o);
	}
}

public class Object {
	internal bool dead;
	public virtual string name { get; set; }

	public static bool operator == (Object a, Object b) { return ReferenceEquals(Live(a), Live(b)); }
	public static bool operator != (Object a, Object b) { return !(a == b); }
	public override bool Equals (object other) { return base.Equals(other); }
	public override int GetHashCode () { return base.GetHashCode(); }
	static Object Live (Object o) { return ReferenceEquals(o, null) || o.dead ? null : o; }

	/// <summary>
	/// Only a GameObject is accepted: any other Object fails the cast, where Unity also destroys a
	/// single component or asset.
	/// </summary>
	public static void Destroy (Object obj) { Engine.doomed.Add((GameObject)obj); }

	public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
		GameObject source = original as GameObject ?? ((Component)original).gameObject;
		GameObject clone = Clone(source);
		clone.name = source.name + "(Clone)";
		clone.transform.position = position;
		clone.transform.rotation = rotation;
		foreach (MonoBehaviour s in clone.GetComponentsInChildren<MonoBehaviour>()) s.Call("Awake");
		return original is GameObject ? clone : clone.components[source.components.IndexOf((Component)original)];
	}

	static GameObject Clone (GameObject source) {
		GameObject clone = new GameObject(source.name) { tag = source.tag, self = source.self };
		clone.transform.position = source.transform.position;
		clone.transform.localScale = source.transform.localScale;
		clone.transform.rotation = source.transform.rotation;
		foreach (Component c in source.components.Skip(1)) {
			Component copy = (Component)c.MemberwiseClone();
			copy.gameObject = clone;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				// List fields get their own copy, but arrays and other references stay shared with
				// the source, where Unity copies serialized arrays and points references inside
				// the hierarchy at the copies.
				if (f.GetValue(c) is IList list && !(list is Array)) f.SetValue(copy, Activator.CreateInstance(f.FieldType, list));
			}
			clone.components.Add(copy);
		}
		foreach (Transform child in source.transform) Clone(child.gameObject).transform.parent = clone.transform;
		return clone;
	}
}

public class GameObject : Object {
	public string tag = "Untagged";
	internal bool self = true;
	internal List<Component> components = new List<Component>();
	public Transform transform;

	public GameObject (string name = null) {
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public bool active {
		get { return self && (transform.parent == null || transform.parent.gameObject.active); }
		set { self = value; }
	}
	public void SetActive (bool value) { self = value; }

	public T AddComponent<T> () where T : Component { return (T)Add(typeof(T)); }

	Component Add (Type type) {
		foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true)) {
			if (!components.Any(need.type.IsInstanceOfType)) Add(need.type);
		}
		Component c = (Component)Activator.CreateInstance(type);
		c.gameObject = this;
		components.Add(c);
		// Awake runs at once, even on an inactive object, where Unity waits until the object first
		// becomes active.
		if (c is MonoBehaviour s) s.Call("Awake");
		return c;
	}

	public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }

	public T[] GetComponentsInChildren<T> () {
		List<T> found = new List<T>();
		if (active) {
			found.AddRange(components.OfType<T>());
			foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
		}
		return found.ToArray();
	}

	public void SendMessage (string methodName, params object[] args) {
		// A method that no script has is skipped silently, where Unity by default logs an error
		// for a message with no receiver.
		foreach (MonoBehaviour s in components.OfType<MonoBehaviour>().ToArray()) s.Call(methodName, args);
	}

	public static GameObject Find (string name) { return Engine.objects.FirstOrDefault(o => o.name == name && o.active); }
	/// <summary>
	/// An undefined tag gives an empty array here, unlike Unity, which throws.
	/// </summary>
	public static GameObject[] FindGameObjectsWithTag (string tag) { return Engine.objects.Where(o => o.tag == tag && o.active).ToArray(); }

	public static GameObject CreatePrimitive (PrimitiveType type) {
		GameObject cube = new GameObject(type.ToString());
		cube.AddComponent<MeshFilter>().sharedMesh = new Mesh { boxes = { (Vector3.zero, Vector3.one) } };
		cube.AddComponent<MeshRenderer>();
		cube.AddComponent<BoxCollider>();
		return cube;
	}
}

public enum PrimitiveType { Cube }
public enum Space { World, Self }

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
	public Transform transform { get { return gameObject.transform; } }
	public string tag { get { return gameObject.tag; } }
	public Renderer renderer { get { return gameObject.renderer; } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
	public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T>(); }
}

public class Behaviour : Component {
	public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
	internal bool started;

	// Calls a script's method by name, as the engine does; its exception goes to the console and play goes on.
	internal object Call (string methodName, params object[] args) {
		MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method == null) return null;
		try {
			return method.Invoke(this, args);
		} catch (TargetInvocationException e) {
			Console.Error.WriteLine(e.InnerException);
			return null;
		}
	}

	public void StartCoroutine (string methodName) {
		IEnumerator steps = Call(methodName) as IEnumerator;
		if (steps != null) Engine.Step(new Engine.Routine { owner = this, steps = steps });
	}

	public void Invoke (string methodName, float time) { Engine.invokes.Add((this, methodName, Engine.time + time)); }
	public void CancelInvoke (string methodName) { Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName); }
}

public class Transform : Component, IEnumerable {
	Vector3 local;
	Transform mParent;
	internal List<Transform> children = new List<Transform>();
	public Vector3 localScale = Vector3.one;
	public Quaternion rotation;

	public Vector3 position {
		// A world position is the parent's position plus the local offset, leaving out the
		// parent's rotation and scale, which Unity applies.
		get { return mParent == null ? local : mParent.position + local; }
		set { local = mParent == null ? value : value - mParent.position; }
	}
	public Transform parent {
		get { return mParent; }
		set {
			Vector3 world = position;
			if (mParent != null) mParent.children.Remove(this);
			mParent = value;
			if (value != null) value.children.Add(this);
			position = world;
		}
	}
	public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4 { position = position, scale = localScale }; } }

	public void Translate (Vector3 translation) { position = position + translation; }
	/// <summary>
	/// The space argument is ignored and moves are always in world axes, where Unity's Space.Self
	/// uses the object's own rotated axes.
	/// </summary>
	public void Translate (Vector3 translation, Space relativeTo) { Translate(translation); }
	public void Rotate (float x, float y, float z) { rotation.eulerAngles = rotation.eulerAngles + new Vector3(x, y, z); }
	public IEnumerator GetEnumerator () { return children.GetEnumerator(); }
}

public struct Vector2 {
	public float x, y;
	public Vector2 (float x, float y) { this.x = x; this.y = y; }
	public static readonly Vector2 one = new Vector2(1, 1);
}

public struct Vector3 {
	public float x, y, z;
	public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
	public static readonly Vector3 zero = new Vector3(0, 0, 0), one = new Vector3(1, 1, 1), up = new Vector3(0, 1, 0), down = new Vector3(0, -1, 0);
	public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	public static Vector3 Lerp (Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
}

public struct Quaternion {
	internal Vector3 eulerAngles;
	public static Quaternion Euler (float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
}

// Only what a mesh combine needs here: a move and a scale.
public struct Matrix4x4 {
	internal Vector3 position, scale;
}

public struct Color {
	public float r, g, b, a;
	public static readonly Color white = new Color { r = 1, g = 1, b = 1, a = 1 };
}

public class Texture : Object { }
public class AudioClip : Object { }
public class TextAsset : Object {
	public string text;
}

public class Material : Object {
	public Texture mainTexture;
	public void SetColor (string propertyName, Color color) { }
}

public class Renderer : Behaviour {
	public bool castShadows = true, receiveShadows = true;
	public Material sharedMaterial;
	Material own;
	public Material material {
		// The instance made on first read keeps only the name, not mainTexture, where Unity copies
		// the shared material with all its properties.
		get { return own ?? (own = sharedMaterial = new Material { name = sharedMaterial?.name + " (Instance)" }); }
		set { sharedMaterial = value; own = null; }
	}
}
public class MeshRenderer : Renderer { }

// A mesh here is the boxes it is made of.
public class Mesh : Object {
	internal List<(Vector3 c, Vector3 s)> boxes = new List<(Vector3 c, Vector3 s)>();
	public void CombineMeshes (CombineInstance[] combine) {
		boxes.Clear();
		foreach (CombineInstance part in combine.Where(p => p.mesh != null)) {
			foreach (var box in part.mesh.boxes) boxes.Add((part.transform.position + Vector3.Scale(box.c, part.transform.scale), Vector3.Scale(box.s, part.transform.scale)));
		}
	}
}
public struct CombineInstance {
	public Mesh mesh;
	public Matrix4x4 transform;
}
public class MeshFilter : Component {
	public Mesh sharedMesh;
	public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } }
}

public class Collider : Behaviour {
	public bool isTrigger;
	/// <summary>
	/// By default a collider is one axis-aligned box at the world position, sized by the local
	/// scale; Unity's BoxCollider has its own center and size and turns with the object.
	/// </summary>
	internal virtual IEnumerable<(Vector3 c, Vector3 s)> Boxes () { yield return (transform.position, transform.localScale); }
}
public class BoxCollider : Collider { }
public class MeshCollider : Collider {
	public Mesh sharedMesh;
	internal override IEnumerable<(Vector3 c, Vector3 s)> Boxes () { return sharedMesh == null ? Enumerable.Empty<(Vector3, Vector3)>() : sharedMesh.boxes; }
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
}
public struct RaycastHit { }

public static class Physics {
	// The nearest box of a collider on the ray, leaving out a box that the ray starts inside.
	public static bool Raycast (Ray ray, out RaycastHit hitInfo) {
		// hitInfo is left empty, where Unity fills in the hit point, distance and collider.
		hitInfo = new RaycastHit();
		foreach (Collider c in Engine.Colliders()) {
			foreach (var box in c.Boxes()) {
				float near = 0, far = float.MaxValue;
				bool inside = true;
				for (int k = 0; k < 3; k++) {
					float o = ray.origin[k], d = ray.direction[k], lo = box.c[k] - box.s[k] / 2, hi = box.c[k] + box.s[k] / 2;
					inside &= o > lo && o < hi;
					if (d == 0) {
						if (o < lo || o > hi) far = -1;
					} else {
						near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
						far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
					}
				}
				if (!inside && near <= far) return true;
			}
		}
		return false;
	}
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public bool isPlaying;
	/// <summary>
	/// Only sets the flag, which stays true, where Unity's isPlaying is read-only and turns false
	/// when the clip ends.
	/// </summary>
	public void Play () { isPlaying = true; }
}
public class AudioListener : Behaviour { }
public class Camera : Behaviour { }

public class WaitForSeconds {
	internal float seconds;
	public WaitForSeconds (float seconds) { this.seconds = seconds; }
}

public static class Time {
	public static float time { get { return (float)Engine.time; } }
	public static float deltaTime { get { return Engine.deltaTime; } }
}

public static class Random {
	static System.Random random = new System.Random();
	public static int Range (int min, int max) { return random.Next(min, max); }
}

public static class Input {
	/// <summary>
	/// A plain field that the host sets; in Unity it is read-only and comes from the device's
	/// accelerometer.
	/// </summary>
	public static Vector3 acceleration;
}

public static class Screen {
	public static int sleepTimeout;
}
public static class SleepTimeout {
	public const int NeverSleep = -1;
}

public static class PlayerPrefs {
	static Dictionary<string, string> prefs = new Dictionary<string, string>();
	public static string GetString (string key) { return prefs.TryGetValue(key, out string value) ? value : ""; }
	public static void SetString (string key, string value) { prefs[key] = value; }
}

// Assets are the files in Resources/ beside the program, named by the file's name, in name order.
public static class Resources {
	public static Object[] LoadAll (string path, Type systemTypeInstance) {
		string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		if (!Directory.Exists(folder)) return new Object[0];
		return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(Load).Where(systemTypeInstance.IsInstanceOfType).ToArray();
	}
	static Object Load (string file) {
		string type = Path.GetExtension(file);
		Object asset = type == ".mat" ? new Material() : type == ".txt" ? new TextAsset { text = File.ReadAllText(file) } : new Texture();
		asset.name = Path.GetFileNameWithoutExtension(file);
		return asset;
	}
}

public class WWW {
	// Sends the GET request; as with Unity's WWW, a failure is not thrown at the caller.
	public WWW (string url) {
		try {
			// Blocks until the request ends and keeps no response, where Unity's WWW returns at
			// once and holds the response when done.
			new HttpClient().GetAsync(url).Wait();
		} catch (AggregateException) {
		}
	}
	public static string EscapeURL (string s) { return WebUtility.UrlEncode(s); }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute {
	internal Type type;
	public RequireComponent (Type requiredComponent) { type = requiredComponent; }
}
public class AddComponentMenu : Attribute {
	public AddComponentMenu (string menuName) { }
}
public class RangeAttribute : Attribute {
	public RangeAttribute (float min, float max) { }
}
