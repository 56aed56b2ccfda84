// A plain stand-in for the Unity engine: objects, components, transforms and the script base class.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public enum HideFlags { None, HideInHierarchy }

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class SerializeField : System.Attribute { }

	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class ExecuteInEditMode : System.Attribute { }

	public class Object {
		string mName = "";
		internal bool destroyed;

		public virtual string name { get { return mName; } set { mName = value; } }
		public HideFlags hideFlags;

		static bool Alive(Object o) { return (object)o != null && !o.destroyed; }

		// A destroyed object counts as null, as in the engine.
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null || (object)b == null || a.destroyed || b.destroyed)
				return !Alive(a) && !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		internal static IEnumerable<FieldInfo> Serialized(System.Type type) {
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(System.NonSerializedAttribute)) && !f.IsInitOnly);
		}

		/// <summary>
		/// Only a GameObject can be cloned in this stub, and its children are left behind. Unity
		/// also clones from a component, returning the copy's matching component, and copies the
		/// whole hierarchy.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			copy.transform.position = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				// A script takes only the fields that the engine serializes; the rest start anew.
				Component k = c is MonoBehaviour ? (Component)System.Activator.CreateInstance(c.GetType()) : (Component)c.Copy();
				if (c is MonoBehaviour) {
					foreach (FieldInfo f in Serialized(c.GetType()))
						f.SetValue(k, f.GetValue(c));
				}
				k.owner = copy;
				copy.Attach(k);
			}
			return copy as T;
		}

		/// <summary>
		/// Destroying a component throws a cast error here, whereas Unity removes just that
		/// component.
		/// </summary>
		public static void Destroy(Object obj) {
			Engine.Doom((GameObject)obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DontDestroyOnLoad(Object obj) {
			((GameObject)obj).kept = true;
		}

		public static T[] FindObjectsOfType<T>() {
			return Engine.Live().SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool kept;
		internal bool prefab;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.owner = this;
			Engine.Add(this);
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.owner = this;
			// String fields that the engine serializes start empty, not null.
			foreach (FieldInfo f in Serialized(typeof(T))) {
				if (f.FieldType == typeof(string) && f.GetValue(c) == null)
					f.SetValue(c, "");
			}
			Attach(c);
			return c;
		}

		internal void Attach(Component c) {
			components.Add(c);
			MonoBehaviour script = c as MonoBehaviour;
			if (script != null && !prefab && !Engine.building)
				script.Wake();
		}

		/// <summary>
		/// The name is matched whole, with none of the path lookup Unity does for names containing
		/// '/'.
		/// </summary>
		public static GameObject Find(string name) {
			return Engine.Live().FirstOrDefault(go => go.name == name);
		}
	}

	public class Component : Object {
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;

		static readonly Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();

		/// <summary>
		/// Unity sends this to its log; here it goes to standard error.
		/// </summary>
		public static void print(object message) {
			System.Console.Error.WriteLine(message);
		}

		// The engine calls these by name, whether public or private.
		internal void Call(string method) {
			System.Type type = GetType();
			MethodInfo m;
			if (!methods.TryGetValue((type, method), out m)) {
				m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
				methods[(type, method)] = m;
			}
			try {
				if (m != null)
					m.Invoke(this, null);
			} catch (TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
			}
		}

		internal void Wake() {
			if (awoken)
				return;
			awoken = true;
			Call("Awake");
		}
	}

	public class Transform : Component {
		Vector3 local;
		Transform mParent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position {
			// The parent's scale is ignored here, so a mirrored parent does not mirror its
			// children's positions as it does in Unity.
			get { return mParent == null ? local : mParent.position + local; }
			set { local = mParent == null ? value : value - mParent.position; }
		}

		// The world position stays when the parent changes.
		public Transform parent {
			get { return mParent; }
			set {
				Vector3 world = position;
				if (mParent != null)
					mParent.children.Remove(this);
				mParent = value;
				if (mParent != null)
					mParent.children.Add(this);
				position = world;
			}
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => !c.owner.destroyed && c.name == part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }
	}
}
