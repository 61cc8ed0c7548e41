// Stand-in for the Unity engine (UnityEngine): built-in components and assets, and the UI, Playables, VR and Rendering parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2
	}

	public class Camera : Behaviour
	{
		float[] cullDistances = new float[32];

		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0);
		public float farClipPlane { get; set; } = 1000;

		public float[] layerCullDistances
		{
			get => (float[])cullDistances.Clone();
			set => Array.Copy(value, cullDistances, Math.Min(32, value.Length));
		}

		public static Camera main => EngineHost.objects.Where(g => g.tag == "MainCamera" && g.Live).SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled);
	}

	public class Skybox : Behaviour
	{
		public Material material { get; set; }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static float fogDensity { get; set; }
		public static Color fogColor { get; set; }
		public static Material skybox { get; set; }

		static RenderSettings() => Defaults();

		internal static void Defaults()
		{
			fog = false;
			fogStartDistance = 0;
			fogEndDistance = 300;
			fogDensity = 0.01f;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1);
			skybox = null;
		}
	}

	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();

		public Color color { get; set; } = Color.white;

		/// <summary>
		/// The string becomes the object's name here, whereas Unity's string constructor took
		/// shader source.
		/// </summary>
		public Material(string name) => this.name = name;

		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
		public void SetFloat(string name, float value) => floats[name] = value;
	}

	public static class DynamicGI
	{
		public static int UpdateEnvironmentCalls;

		/// <summary>
		/// Only counts calls here, for the host to read; Unity recomputes the environment lighting
		/// instead.
		/// </summary>
		public static void UpdateEnvironment() => UpdateEnvironmentCalls++;
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1;
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		// The engine's Create takes samples; this one takes the length in seconds.
		public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		[NoCopy] bool playing;
		[NoCopy] float oneShot;
		float time;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying => playing || oneShot > 0;

		public AudioSource() => EngineHost.ticking.Add(this);

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				EngineHost.Write("WARNING: Can not play a disabled audio source");
				return;
			}
			time = 0;
			playing = clip;
		}

		public void Stop()
		{
			playing = false;
			oneShot = 0;
			time = 0;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip && isActiveAndEnabled)
			{
				oneShot = Math.Max(oneShot, clip.length);
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			Destroy(go, clip ? clip.length : 0);
		}

		internal override void Tick(float deltaTime)
		{
			if (!isActiveAndEnabled)
			{
				playing = false;
				oneShot = 0;
				return;
			}
			oneShot = Math.Max(0, oneShot - deltaTime);
			if (!playing)
			{
				return;
			}
			time += deltaTime;
			if (!clip || time >= clip.length)
			{
				if (loop && clip && clip.length > 0)
				{
					time %= clip.length;
				}
				else
				{
					Stop();
				}
			}
		}
	}

	public class Animator : Behaviour
	{
		[NoCopy] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		// Every trigger set, in order.
		[NoCopy] public List<string> Triggers = new List<string>();

		public void SetBool(string name, bool value) => bools[name] = value;
		/// <summary>
		/// A name never set reads as false here without any message; Unity logs a warning for a
		/// parameter the controller lacks.
		/// </summary>
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

		/// <summary>
		/// Triggers are only recorded in order and never consumed, unlike Unity, where the state
		/// machine resets a trigger once a transition uses it.
		/// </summary>
		public void SetTrigger(string name) => Triggers.Add(name);
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class Sprite : Object
	{
		/// <summary>
		/// Takes only a name here; Unity's Create builds a sprite from a texture, a rectangle and a
		/// pivot.
		/// </summary>
		public static Sprite Create(string name) => new Sprite { name = name };
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers) => (this.screenRelativeTransitionHeight, this.renderers) = (screenRelativeTransitionHeight, renderers);
	}

	public class LODGroup : Component
	{
		LOD[] lods = new LOD[0];
		// The LOD index forced by ForceLOD; -1 is none.
		public int forcedLOD = -1;

		public LOD[] GetLODs() => (LOD[])lods.Clone();
		public void SetLODs(LOD[] scriptingLODs) => lods = (LOD[])scriptingLODs.Clone();
		public void ForceLOD(int index) => forcedLOD = index;
	}

	public struct LayerMask
	{
		static string[] names;

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		// The project's layer settings: ProjectSettings/Layers.txt beside the program, lines index=name.
		static string[] Names
		{
			get
			{
				if (names == null)
				{
					names = new string[32];
					string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
					foreach (string raw in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
					{
						string line = raw.Trim();
						int eq = line.IndexOf('=');
						if (!line.StartsWith("#") && eq > 0 && int.TryParse(line.Substring(0, eq), out int i) && i >= 0 && i < 32)
						{
							names[i] = line.Substring(eq + 1).Trim();
						}
					}
				}
				return names;
			}
		}

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
				{
					mask |= 1 << layer;
				}
			}
			return mask;
		}
	}

	public class Cubemap : Object { }

	public class TextAsset : Object
	{
		public string text { get; }

		public TextAsset(string text) => this.text = text;
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// The argument is ignored and only the bundle is marked destroyed, while Unity, given
		/// true, also destroys the objects loaded from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
	}

	// Reads file:// URLs and jar:file://A!/B as the file B under the folder A; there is no network.
	public class WWW : IDisposable
	{
		public string error { get; }
		public AssetBundle assetBundle { get; }

		public WWW(string url)
		{
			string path = null;
			if (url.StartsWith("jar:file://"))
			{
				string rest = url.Substring(11);
				int bang = rest.IndexOf('!');
				path = bang < 0 ? rest : Path.Combine(rest.Substring(0, bang), rest.Substring(bang + 1).TrimStart('/'));
			}
			else if (url.StartsWith("file://"))
			{
				path = url.Substring(7);
			}
			if (path == null)
			{
				error = "Cannot connect to destination host";
			}
			else if (!File.Exists(path))
			{
				error = "Couldn't open file " + path;
			}
			else
			{
				assetBundle = new AssetBundle { name = Path.GetFileName(path) };
			}
		}

		public void Dispose() { }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = new Color(0.19607843f, 0.19607843f, 0.19607843f, 1);
	}
}

namespace UnityEngine.Playables
{
	public enum PlayState
	{
		Paused,
		Playing
	}

	public class PlayableDirector : Behaviour
	{
		public PlayState state { get; private set; }

		/// <summary>
		/// Only the state changes; no timeline is evaluated, unlike Unity's director.
		/// </summary>
		public void Play() => state = PlayState.Playing;
		public void Pause() => state = PlayState.Paused;
	}
}

namespace UnityEngine.VR
{
	public static class VRSettings
	{
		public static float renderScale { get; set; }
		public static float renderViewportScale { get; set; }
		public static string loadedDeviceName { get; set; }

		static VRSettings() => Defaults();

		internal static void Defaults()
		{
			renderScale = 1;
			renderViewportScale = 1;
			// A fixed device name here that the host may overwrite; Unity reports the device
			// actually loaded and makes the property read-only.
			loadedDeviceName = "Oculus";
		}
	}

	public static class VRStats
	{
		// There is no GPU here to time.
		public static bool TryGetGPUTimeLastFrame(out float gpuTimeLastFrame)
		{
			gpuTimeLastFrame = 0;
			return false;
		}
	}
}

namespace UnityEngine.Rendering
{
	// Only imported by the game.
	public enum AmbientMode
	{
		Skybox = 0
	}
}
