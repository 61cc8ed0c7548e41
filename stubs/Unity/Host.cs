// Stand-in for the Unity engine (UnityEngine): the player loop (EngineHost), coroutines, Time, Debug, Input, Application, PlayerPrefs, Resources, SceneManagement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's part: builds scenes, runs frames and reads the log, as the engine's player loop would.
	public static class EngineHost
	{
		public static List<string> Log = new List<string>();
		public static bool Echo = true;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> starting = new List<MonoBehaviour>();
		internal static List<Component> ticking = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static List<(Object obj, double due)> delayed = new List<(Object, double)>();
		static Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static List<(int index, string label, AsyncOperation op)> loads = new List<(int, string, AsyncOperation)>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static double now;
		internal static float deltaTime;
		internal static int frame;
		static bool endOfFrame;
		const double Slack = 1e-5;

		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.asset = true;
			return go;
		}

		public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
		public static void LoadScene(int buildIndex) => DoLoad(buildIndex, buildIndex.ToString(), new AsyncOperation());

		internal static AsyncOperation QueueLoad(int index, string label)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add((index, label, op));
			return op;
		}

		internal static int SceneIndex(string name) => scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(int.MinValue).First();

		static void DoLoad(int index, string label, AsyncOperation op)
		{
			if (!scenes.TryGetValue(index, out (string name, Action build) s))
			{
				Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
			}
			else
			{
				foreach (GameObject g in objects.ToArray())
				{
					if (g.transform.parentT is null && !g.keep && !g.asset)
					{
						Kill(g);
					}
				}
				s.build();
			}
			op.isDone = true;
		}

		public static void Frame(float deltaTime)
		{
			frame++;
			EngineHost.deltaTime = deltaTime;
			now += deltaTime;
			(int index, string label, AsyncOperation op)[] pending = loads.ToArray();
			loads.Clear();
			Array.ForEach(pending, l => DoLoad(l.index, l.label, l.op));
			ticking.RemoveAll(c => c.destroyed);
			ticking.ToList().ForEach(c => c.Tick(deltaTime));
			foreach (MonoBehaviour mb in starting.ToArray())
			{
				if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.started = true;
					starting.Remove(mb);
					if (Call(mb, "Start") is IEnumerator routine)
					{
						mb.StartCoroutine(routine);
					}
				}
			}
			// FixedUpdate runs exactly once per frame whatever the delta, unlike Unity, which runs
			// it zero or more times to keep its fixed timestep.
			Each("FixedUpdate");
			Resume(0);
			Each("Update");
			Resume(1);
			foreach ((MonoBehaviour owner, string method, double due) i in invokes.ToArray())
			{
				if (now >= i.due - Slack && invokes.Remove(i) && !i.owner.destroyed)
				{
					if (Method(i.owner.GetType(), i.method) == null)
					{
						Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
					}
					Call(i.owner, i.method);
				}
			}
			Each("LateUpdate");
			endOfFrame = true;
			Resume(2);
			endOfFrame = false;
			List<(Object obj, double due)> due;
			while ((due = delayed.FindAll(d => now >= d.due - Slack)).Count > 0)
			{
				delayed.RemoveAll(d => now >= d.due - Slack);
				due.ForEach(d => Kill(d.obj));
			}
		}

		// Destroys every object without callbacks and puts the engine back to its start.
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			behaviours.Clear();
			starting.Clear();
			ticking.Clear();
			routines.Clear();
			invokes.Clear();
			delayed.Clear();
			scenes.Clear();
			loads.Clear();
			now = 0;
			deltaTime = 0;
			Log.Clear();
			PlayerPrefs.DeleteAll();
			Input.Clear();
			RenderSettings.Defaults();
			Application.Defaults();
			Debug.isDebugBuild = false;
			UnityEngine.VR.VRSettings.Defaults();
			Random.InitState(0);
			DynamicGI.UpdateEnvironmentCalls = 0;
			AudioListener.volume = 1;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		internal static void Write(string line)
		{
			Log.Add(line);
			if (Echo)
				Console.Out.WriteLine(line);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			mb.awake = true;
			starting.Add(mb);
			Call(mb, "Awake");
		}

		static void Each(string name)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					Call(mb, name);
				}
			}
		}

		// The method of that name (any visibility) on the type or its nearest base; one parameter at most.
		internal static MethodInfo Method(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == name && mi.GetParameters().Length <= 1)
						{
							m = mi;
							break;
						}
					}
				}
				methods[(type, name)] = m;
			}
			return m;
		}

		internal static object Call(Component target, string name, object arg = null)
		{
			MethodInfo m = Method(target.GetType(), name);
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		// Destroys now, with OnDestroy for awakened behaviours.
		internal static void Kill(Object o)
		{
			if (o.destroyed)
			{
				return;
			}
			if (o is GameObject g)
			{
				List<GameObject> tree = new List<GameObject>();
				g.Collect(tree);
				foreach (MonoBehaviour mb in tree.SelectMany(x => x.components.OfType<MonoBehaviour>()).Where(mb => mb.awake).ToList())
				{
					// Only OnDestroy is called; Unity calls OnDisable first on enabled behaviours.
					Call(mb, "OnDestroy");
				}
				g.transform.SetParentRaw(null);
				foreach (GameObject x in tree)
				{
					x.components.ForEach(Drop);
					objects.Remove(x);
					x.destroyed = true;
				}
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb && mb.awake)
				{
					Call(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
				Drop(c);
			}
			else if (!(o is Transform))
			{
				o.destroyed = true;
			}
		}

		static void Drop(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
				behaviours.Remove(mb);
				starting.Remove(mb);
			}
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(mb);
			co.stack.Push(routine);
			mb.routines.Add(co);
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void Finish(Coroutine co)
		{
			co.done = true;
			co.owner.routines.Remove(co);
		}

		// Runs the coroutine up to its next yield; a yielded IEnumerator runs as a sub-coroutine.
		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					Finish(co);
					return;
				}
				if (co.done)
				{
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator sub)
				{
					co.stack.Push(sub);
					continue;
				}
				co.wait = y;
				co.frame = frame;
				co.kind = y is WaitForFixedUpdate ? 0 : y is WaitForEndOfFrame ? 2 : 1;
				if (y is WaitForSeconds w)
				{
					co.until = now + w.seconds;
				}
				if (y is WaitForEndOfFrame && endOfFrame)
				{
					co.frame++;
				}
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			switch (co.wait)
			{
				case WaitForFixedUpdate _:
				case null:
					return frame > co.frame;
				case WaitForEndOfFrame _:
					return frame >= co.frame;
				case WaitForSeconds _:
					return frame > co.frame && now >= co.until - Slack;
				case Coroutine c:
					return c.done;
				case AsyncOperation a:
					return a.isDone;
				case WWW _:
					// WWW reads its file in its constructor here, so a yielded WWW is always
					// ready.
					return true;
				default:
					return frame > co.frame;
			}
		}

		// Phase 0: fixed step, 1: after Update, 2: end of frame.
		static void Resume(int phase)
		{
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
				{
					Finish(co);
				}
				else if (co.kind == phase && Ready(co))
				{
					Step(co);
				}
			}
			routines.RemoveAll(c => c.done);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int kind, frame;
		internal double until;
		internal bool done;

		internal Coroutine(MonoBehaviour owner) => this.owner = owner;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		public static float time => (float)EngineHost.now;
		/// <summary>
		/// The frame delta even inside FixedUpdate, where Unity returns the fixed timestep.
		/// </summary>
		public static float deltaTime => EngineHost.deltaTime;
		public static int frameCount => EngineHost.frame;
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		public static void Log(object message) => EngineHost.Write(message?.ToString() ?? "Null");
		/// <summary>
		/// The ERROR: prefix is this log's own marking; Unity's console tells errors apart by log
		/// type.
		/// </summary>
		public static void LogError(object message) => Log("ERROR: " + (message ?? "Null"));
	}

	public enum KeyCode
	{
		Escape = 27
	}

	// The host presses; a press is down in the next frame and up in the frame after it.
	public static class Input
	{
		static Dictionary<string, int> buttons = new Dictionary<string, int>();
		static Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();

		public static void Press(string button) => buttons[button] = Time.frameCount + 1;
		public static void Press(KeyCode key) => keys[key] = Time.frameCount + 1;

		static bool At<K>(Dictionary<K, int> presses, K key, int after) => presses.TryGetValue(key, out int f) && f + after == Time.frameCount;

		/// <summary>
		/// A button that was never pressed reads false here; Unity throws an ArgumentException for
		/// a button not set up in the input manager.
		/// </summary>
		public static bool GetButtonDown(string buttonName) => At(buttons, buttonName, 0);
		public static bool GetKeyUp(KeyCode key) => At(keys, key, 1);

		internal static void Clear()
		{
			buttons.Clear();
			keys.Clear();
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public static string dataPath { get; set; }
		public static string streamingAssetsPath { get; set; }
		/// <summary>
		/// Settable here and set to LAN reachability by Defaults; Unity's property is read-only and
		/// reflects the device.
		/// </summary>
		public static NetworkReachability internetReachability { get; set; }

		static Application() => Defaults();

		internal static void Defaults()
		{
			dataPath = AppContext.BaseDirectory;
			streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live in memory only and Reset wipes them; Unity saves them to disk between runs.
		/// </summary>
		static Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public static class Resources
	{
		// Text assets are the files Resources/<path>.txt beside the program.
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || !File.Exists(file))
			{
				return null;
			}
			return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.QueueLoad(sceneBuildIndex, sceneBuildIndex.ToString());
		public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.QueueLoad(EngineHost.SceneIndex(sceneName), sceneName);
	}
}
