// Stand-in for the Unity engine's scene objects and components (GameObject, Transform, MonoBehaviour,
// colliders, camera, audio source, UI text): a plain replacement that lets the scripts of src/ run.
// No model, sound or picture is drawn; the state is kept so the scripts and the example can read it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class GameObject {
		public string name;
		public string tag = "Untagged";
		public readonly Transform transform = new Transform ();
		internal readonly List<Component> components = new List<Component> ();
		internal bool destroyed;

		public bool activeSelf { get; private set; } = true;

		public GameObject () : this ("New Game Object") {
		}

		public GameObject (string name) {
			this.name = name;
			Engine.objects.Add (this);
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component c in components) {
				if (c is T found)
					return found;
			}
			return null;
		}

		public T AddComponent<T> () where T : Component, new () {
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			return c;
		}
	}

	public class Transform {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 forward => rotation * Vector3.forward;
	}

	public class Component {
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		internal Component CopyTo (GameObject owner) {
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public static void print (object message) {
			Console.WriteLine (message);
		}

		/// <summary>
		/// Copies the object and its components into the scene; the original may be a prefab.
		/// </summary>
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject (original.name + "(Clone)");
			copy.tag = original.tag;
			copy.SetActive (original.activeSelf);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in original.components)
				copy.components.Add (c.CopyTo (copy));
			return copy;
		}

		public static void Destroy (GameObject obj) {
			obj.destroyed = true;
			Engine.objects.Remove (obj);
		}

		public void StartCoroutine (IEnumerator routine) {
			Engine.StartCoroutine (this, routine);
		}

		public void StopAllCoroutines () {
			Engine.StopCoroutines (this);
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 size = new Vector3 (1f, 1f, 1f);
	}

	public class Camera : Component {
		public float fieldOfView = 60f;

		/// <summary>
		/// The first camera of the scene tagged "MainCamera".
		/// </summary>
		public static Camera main => Engine.objects.Find (o => o.tag == "MainCamera")?.GetComponent<Camera> ();
	}

	public class AudioSource : Component {
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text = "";
	}
}
