// A plain stand-in for the Unity engine: the frame loop and scenes, time, input, screen and application.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	// Not an engine type: what the engine does between frames, called by whatever plays the engine's part.
	public static class Engine {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> doomed = new List<GameObject>();
		static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
		static string pendingScene;
		internal static bool building;

		public static string sceneName { get; private set; }

		public static void AddScene(string name, System.Action build) { scenes[name] = build; }

		// An object outside any scene: neither found nor updated, only instantiated.
		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name);
			go.prefab = true;
			objects.Remove(go);
			return go;
		}

		internal static void Add(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> Live() { return objects.Where(go => !go.destroyed); }
		internal static void Doom(GameObject go) { doomed.Add(go); }
		internal static void Load(string name) { pendingScene = name; }

		// One frame of the given length: as many FixedUpdates as the fixed steps it completes, then Update
		// and LateUpdate, on every enabled script, each started first.
		public static void Frame(float _seconds = Time.Step) {
			Time.Advance(_seconds);
			while (Time.fixedBehind >= Time.Step - 1e-5f) {
				Call("FixedUpdate");
				Time.fixedBehind -= Time.Step;
			}
			Call("Update");
			Call("LateUpdate");
			Input.EndFrame();
			EndFrame();
		}

		static MonoBehaviour[] Scripts() {
			return Live().SelectMany(go => go.components).OfType<MonoBehaviour>().ToArray();
		}

		static void Call(string method) {
			MonoBehaviour[] waiting;
			while ((waiting = Scripts().Where(s => s.enabled && !s.started).ToArray()).Length > 0) {
				foreach (MonoBehaviour s in waiting) {
					s.started = true;
					s.Call("Start");
				}
			}
			foreach (MonoBehaviour s in Scripts()) {
				if (s.enabled && s.started)
					s.Call(method);
			}
		}

		// Destroys and a scene load take effect at the end of a frame.
		public static void EndFrame() {
			while (doomed.Count > 0) {
				GameObject[] batch = doomed.ToArray();
				doomed.Clear();
				foreach (GameObject go in batch)
					Remove(go);
			}
			if (pendingScene == null)
				return;
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject go in objects.ToArray()) {
				Transform root = go.transform;
				while (root.parent != null)
					root = root.parent;
				if (!root.gameObject.kept)
					Remove(go);
			}
			building = true;
			try {
				scenes[name]();
			} finally {
				building = false;
			}
			sceneName = name;
			foreach (MonoBehaviour s in Scripts())
				s.Wake();
		}

		static void Remove(GameObject go) {
			go.destroyed = go.transform.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children.ToArray())
				Remove(child.gameObject);
		}

		// Clears the world, time and input, for a new run in the same process.
		public static void Reset() {
			foreach (GameObject go in objects.ToArray())
				Remove(go);
			doomed.Clear();
			pendingScene = null;
			sceneName = null;
			Time.Reset();
			Input.Reset();
			Application.hasQuit = false;
			AudioSource.started.Clear();
		}
	}

	public static class Time {
		internal const float Step = 0.02f;
		internal static float fixedBehind;

		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get { return Step; } }
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Advance(float _seconds) {
			deltaTime = _seconds;
			unscaledTime += _seconds;
			fixedBehind += _seconds;
		}

		internal static void Reset() { unscaledTime = fixedBehind = 0; }
	}

	public enum KeyCode { Escape, R, UpArrow, DownArrow, Return }

	// The state is set for the coming frames by whatever plays the device's part.
	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> buttons = new HashSet<string>();
		static readonly HashSet<string> buttonsDown = new HashSet<string>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly bool[] mouseButtons = new bool[3];

		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string name) {
			float value;
			return axes.TryGetValue(name, out value) ? value : 0f;
		}
		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }

		public static void SetAxis(string name, float value) { axes[name] = value; }

		public static void SetButton(string name, bool down) {
			if (down && buttons.Add(name))
				buttonsDown.Add(name);
			if (!down)
				buttons.Remove(name);
		}

		// Down for the coming frame only.
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static void SetMouseButton(int button, bool down) { mouseButtons[button] = down; }

		internal static void EndFrame() {
			buttonsDown.Clear();
			keysDown.Clear();
		}

		internal static void Reset() {
			EndFrame();
			axes.Clear();
			buttons.Clear();
			System.Array.Clear(mouseButtons);
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen {
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Application {
		public static bool isPlaying { get { return true; } }
		public static bool hasQuit { get; internal set; }

		public static void Quit() { hasQuit = true; }
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) { Engine.Load(sceneName); }
	}
}
