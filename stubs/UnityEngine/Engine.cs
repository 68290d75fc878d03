// Stand-in for the Unity engine's player loop, scene loading, time, input, application and
// PlayerPrefs: a plain replacement that lets the scripts of src/ run. The example fills the scenes
// and steps the loop; one step is one frame of Time.fixedDeltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		/// <summary>
		/// Builds the objects of a scene by its name; filled by the example.
		/// </summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		public static readonly List<GameObject> objects = new List<GameObject> ();
		public static string scene;
		public static bool quit;
		internal static string next;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wait;
		}

		static readonly List<Routine> routines = new List<Routine> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();

		/// <summary>
		/// Takes prefabs out of the scene: they are assets, and only their Instantiate copies play.
		/// </summary>
		public static void Asset (params GameObject[] assets) {
			foreach (GameObject a in assets)
				objects.Remove (a);
		}

		public static void Run (float seconds) {
			for (int i = (int)Math.Round (seconds / Time.fixedDeltaTime); i > 0 && !quit; i--)
				Step ();
		}

		public static void Step () {
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			foreach (MonoBehaviour s in Scripts ()) {
				if (!s.started) {
					s.started = true;
					Call (s, "Start");
				}
			}
			if (Time.timeScale > 0f) {
				foreach (MonoBehaviour s in Scripts ())
					Call (s, "FixedUpdate");
				Triggers ();
			}
			foreach (MonoBehaviour s in Scripts ())
				Call (s, "Update");
			foreach (Routine r in routines.ToArray ()) {
				r.wait -= Time.deltaTime;
				if (routines.Contains (r) && (r.owner.gameObject.destroyed || (r.wait <= 0f && !Advance (r))))
					routines.Remove (r);
			}
			if (next != null) {
				foreach (GameObject o in objects)
					o.destroyed = true;
				objects.Clear ();
				routines.Clear ();
				touching.Clear ();
				scene = next;
				next = null;
				scenes [scene] ();
			}
			Input.keys.Clear ();
		}

		static List<MonoBehaviour> Scripts () {
			return objects.Where (o => o.activeSelf).SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();
		}

		static void Call (MonoBehaviour script, string name, params object[] args) {
			if (script.gameObject.destroyed || !script.started)
				return;
			Type type = script.GetType ();
			if (!methods.TryGetValue ((type, name), out MethodInfo method))
				methods [(type, name)] = method = type.GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke (script, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		/// <summary>
		/// Calls OnTriggerEnter, then OnTriggerStay, on the scripts of an object whose box overlaps
		/// another's, where one of the two is a trigger.
		/// </summary>
		static void Triggers () {
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			foreach (GameObject a in objects.ToArray ()) {
				BoxCollider ca = a.GetComponent<BoxCollider> ();
				if (a.GetComponent<MonoBehaviour> () == null || !Plays (a, ca))
					continue;
				foreach (GameObject b in objects.ToArray ()) {
					BoxCollider cb = b.GetComponent<BoxCollider> ();
					if (a == b || !Plays (a, ca) || !Plays (b, cb) || !(ca.isTrigger || cb.isTrigger) || !Overlap (a.transform.position - b.transform.position, ca.size + cb.size))
						continue;
					now.Add ((ca, cb));
					foreach (MonoBehaviour s in a.components.OfType<MonoBehaviour> ().ToArray ())
						Call (s, touching.Contains ((ca, cb)) ? "OnTriggerStay" : "OnTriggerEnter", cb);
				}
			}
			touching = now;
		}

		static bool Plays (GameObject o, Collider c) {
			return c != null && c.enabled && o.activeSelf && !o.destroyed;
		}

		static bool Overlap (Vector3 apart, Vector3 sizes) {
			return Math.Abs (apart.x) * 2f < sizes.x && Math.Abs (apart.y) * 2f < sizes.y && Math.Abs (apart.z) * 2f < sizes.z;
		}

		internal static void StartCoroutine (MonoBehaviour owner, IEnumerator body) {
			Routine r = new Routine { owner = owner, body = body };
			if (Advance (r))
				routines.Add (r);
		}

		internal static void StopCoroutines (MonoBehaviour owner) {
			routines.RemoveAll (r => r.owner == owner);
		}

		static bool Advance (Routine r) {
			if (!r.body.MoveNext ())
				return false;
			r.wait = r.body.Current is WaitForSeconds w ? w.seconds : 0f;
			return true;
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public enum KeyCode {
		Escape
	}

	public static class Input {
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode> ();

		public static bool GetKeyDown (KeyCode key) => keys.Contains (key);

		/// <summary>
		/// Holds the key down for the next step.
		/// </summary>
		public static void Press (KeyCode key) {
			keys.Add (key);
		}
	}

	public static class Application {
		public static void LoadLevel (string name) {
			Engine.next = name;
		}

		public static void Quit () {
			Engine.quit = true;
		}
	}

	/// <summary>
	/// Saved integers, kept between runs in a plain file of key=value lines.
	/// </summary>
	public static class PlayerPrefs {
		public static string path = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");
		static readonly Dictionary<string, int> values = new Dictionary<string, int> ();

		/// <summary>
		/// Reads what the last Save wrote, as the device does when the program starts.
		/// </summary>
		public static void Load () {
			values.Clear ();
			if (File.Exists (path)) {
				foreach (string line in File.ReadAllLines (path)) {
					string[] pair = line.Split ('=');
					values [pair [0]] = int.Parse (pair [1]);
				}
			}
		}

		public static bool HasKey (string key) => values.ContainsKey (key);

		public static int GetInt (string key, int defaultValue) => values.TryGetValue (key, out int value) ? value : defaultValue;

		public static void SetInt (string key, int value) {
			values [key] = value;
		}

		public static void Save () {
			File.WriteAllLines (path, values.Select (pair => pair.Key + "=" + pair.Value));
		}
	}
}
