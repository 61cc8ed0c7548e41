// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	// Engine state of an object that a clone does not copy.
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class NoCopyAttribute : Attribute { }

	public class Object
	{
		static int lastId;
		[NoCopy] int id = ++lastId;
		[NoCopy] internal bool destroyed;
		[NoCopy] string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		public int GetInstanceID() => id;

		public static implicit operator bool(Object o) => o is not null && !o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);

		public static void Destroy(Object obj, float t = 0)
		{
			if (obj is not null)
			{
				// A Transform is accepted here and skipped when the delay runs out; Unity logs an
				// error that destroying a Transform is not permitted.
				EngineHost.delayed.Add((obj, EngineHost.now + Math.Max(t, 0)));
			}
		}

		/// <summary>
		/// Marks the root of the given object, where Unity acts only on root objects and warns for
		/// others; Unity's parameter is an Object, not a GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(GameObject target) => target.transform.root.gameObject.keep = true;

		// Components on active scene objects only.
		static IEnumerable<Component> Live() => EngineHost.objects.Where(g => g.Live).SelectMany(g => g.components);
		public static T FindObjectOfType<T>() where T : Object => Live().OfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Live().OfType<T>().ToArray();

		static T Clone<T>(T original, Transform parent, bool world, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
					{
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							// Every instance field is copied, private or not, except NoCopy fields
							// and delegates; Unity's Instantiate copies only serialized fields and
							// leaves the others at their initial values.
							if (!f.IsDefined(typeof(NoCopyAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
							{
								f.SetValue(pair.Value, Remap(f.GetValue(c), map));
							}
						}
					}
				}
			}
			root.name = source.name + "(Clone)";
			root.transform.SetParentRaw(parent);
			if (world)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			root.ActivityChanged(false);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.self = source.self;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(n);
					map[c] = n;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, map).transform.SetParentRaw(copy.transform);
			}
			return copy;
		}

		// References to objects inside the cloned hierarchy point at their copies; arrays and lists are copied.
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object o:
					return map.TryGetValue(o, out Object r) ? r : o;
				case Array a when a.Rank == 1:
					Array arr = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
					{
						for (int i = 0; i < arr.Length; i++)
						{
							arr.SetValue(Remap(arr.GetValue(i), map), i);
						}
					}
					return arr;
				case IList l when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList list = (IList)Activator.CreateInstance(value.GetType());
					foreach (object e in l)
					{
						list.Add(Remap(e, map));
					}
					return list;
				default:
					return value;
			}
		}
	}

	public sealed class GameObject : Object
	{
		[NoCopy] internal List<Component> components = new List<Component>();
		[NoCopy] internal bool self = true, asset, keep;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			EngineHost.objects.Add(this);
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parentT is null || transform.parentT.gameObject.activeInHierarchy);
		internal bool inScene => !transform.root.gameObject.asset;
		internal bool Live => !destroyed && activeInHierarchy && inScene;

		public void SetActive(bool value)
		{
			if (value != self)
			{
				bool was = activeInHierarchy;
				self = value;
				ActivityChanged(was);
			}
		}

		// Awake for what became active in the scene; coroutines stop for what became inactive.
		internal void ActivityChanged(bool was)
		{
			// No OnEnable or OnDisable is ever called here, unlike Unity.
			bool now = activeInHierarchy;
			if (was == now || !inScene)
			{
				return;
			}
			List<GameObject> tree = new List<GameObject>();
			Collect(tree);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.destroyed)
					{
						if (!now)
						{
							mb.StopAllCoroutines();
						}
						else if (!mb.awake && g.activeInHierarchy && g.inScene)
						{
							EngineHost.Wake(mb);
						}
					}
				}
			}
		}

		internal void Collect(List<GameObject> tree)
		{
			tree.Add(this);
			foreach (Transform child in transform.children)
			{
				child.gameObject.Collect(tree);
			}
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				EngineHost.behaviours.Add(mb);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if (c is MonoBehaviour mb && activeInHierarchy && inScene)
			{
				EngineHost.Wake(mb);
			}
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		// Active objects only.
		public T[] GetComponentsInChildren<T>()
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(tree);
			return tree.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.objects.FindAll(g => g.Live && g.tag == tag).ToArray();

		// Calls the method (any visibility, on the type or its bases) on every component that has it.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed)
				{
					// Components without the method are skipped silently; with Unity's default
					// options an error is logged when no component receives the message.
					EngineHost.Call(c, methodName, value);
				}
			}
		}
	}

	public class Component : Object
	{
		[NoCopy] GameObject go;

		public GameObject gameObject { get => go; internal set => go = value; }
		public Transform transform => go.transform;
		public string tag => go.tag;
		public override string name { get => go.name; set => go.name = value; }

		public bool CompareTag(string tag) => go.tag == tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

		public T GetComponentInParent<T>()
		{
			for (Transform t = go.transform; t is not null; t = t.parentT)
			{
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found)
				{
					return found;
				}
			}
			return default;
		}

		internal virtual void Tick(float deltaTime) { }
	}

	public class Transform : Component
	{
		[NoCopy] internal Transform parentT;
		[NoCopy] internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		// The world position and rotation stay.
		public Transform parent
		{
			get => parentT;
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				gameObject.ActivityChanged(was);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			parentT?.children.Remove(this);
			parentT = p ? p : null;
			parentT?.children.Add(this);
		}

		public Vector3 position
		{
			get => parentT is null ? localPosition : parentT.position + parentT.rotation * localPosition;
			set => localPosition = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
		}

		public Quaternion rotation
		{
			get => parentT is null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Transform root => parentT is null ? this : parentT.root;

		public void LookAt(Transform target)
		{
			Vector3 dir = target.position - position;
			if (dir.magnitude >= 1e-5f)
			{
				rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Toggling it calls no OnEnable or OnDisable; the host only checks it before Start and
		/// before each update call.
		/// </summary>
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		[NoCopy] internal bool awake, started;
		[NoCopy] internal List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartRoutine(this, routine);

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in routines.ToArray())
			{
				EngineHost.Finish(c);
			}
		}

		public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, EngineHost.now + time));
		public void CancelInvoke() => EngineHost.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
	}
}
