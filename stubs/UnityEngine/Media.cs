// A plain stand-in for the Unity engine: cameras, sprites and their renderers, UI images, sound and particles.
// Renderers and players only keep their state; whatever plays the screen's part reads it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main {
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		// Screen pixels count from the bottom left; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 at = transform.position;
			return new Vector3(
				at.x + (p.x / Screen.width * 2f - 1f) * orthographicSize * aspect,
				at.y + (p.y / Screen.height * 2f - 1f) * orthographicSize,
				at.z + p.z);
		}
	}

	public class Sprite : Object {
		public Bounds bounds;

		public Sprite(string name, float width, float height) {
			this.name = name;
			bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
		}
	}

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public string sortingLayerName = "Default";
		public int sortingOrder;

		public Bounds bounds {
			get {
				Vector3 size = sprite ? sprite.bounds.size : Vector3.zero;
				Vector3 scale = transform.localScale;
				return new Bounds(transform.position, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0));
			}
		}
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour {
		// The names of the clips started, in order: what would be heard.
		public static readonly List<string> started = new List<string>();

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip;
			if (clip)
				started.Add(clip.name);
		}

		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public bool isPaused { get; private set; }

		public void Play() { isPlaying = true; isPaused = false; }
		public void Pause() { isPlaying = false; isPaused = true; }
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
		public float fillAmount = 1f;
	}
}
