// Stand-in for the Unity engine: time, input, application, logging, resources, and the art and sound
// components. Art is a blank placeholder; sounds play silently for their clip's length; an animator state
// plays for one second of game time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1.0f;

		internal static void Advance(float frame)
		{
			unscaledDeltaTime = frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
		}
	}

	public static class Input
	{
		private static readonly Dictionary<string, bool> s_requested = new Dictionary<string, bool>();
		private static readonly Dictionary<string, bool> s_current = new Dictionary<string, bool>();
		private static readonly Dictionary<string, bool> s_previous = new Dictionary<string, bool>();

		internal static void Set(string button, bool pressed)
		{
			s_requested[button] = pressed;
		}

		internal static void Advance()
		{
			foreach (KeyValuePair<string, bool> kvp in s_current)
			{
				s_previous[kvp.Key] = kvp.Value;
			}
			foreach (KeyValuePair<string, bool> kvp in s_requested)
			{
				s_current[kvp.Key] = kvp.Value;
			}
		}

		private static bool Get(Dictionary<string, bool> states, string button)
		{
			bool value;
			return states.TryGetValue(button, out value) && value;
		}

		public static bool GetButton(string buttonName)
		{
			return Get(s_current, buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return Get(s_current, buttonName) && !Get(s_previous, buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return !Get(s_current, buttonName) && Get(s_previous, buttonName);
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }

		// The headset's display, in pixels.
		public static int height
		{
			// Fixed in this stub; Unity gives the current screen's height.
			get { return 1440; }
		}
	}

	public static class Application
	{
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; }

		public static string persistentDataPath
		{
			get { return Engine.persistentDataPath; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory; }
		}

		public static string unityVersion
		{
			// A fixed word here, shown by the debug panel; Unity gives the running engine's
			// version.
			get { return "stand-in"; }
		}

		public static SystemLanguage systemLanguage
		{
			// Always English here; Unity reports the operating system's language.
			get { return SystemLanguage.English; }
		}

		// The network is taken to be there; a server that can't be reached fails on its own.
		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		English,
		Unknown
	}

	// The device the game runs on: this machine, as the runtime reports it.
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}

		public static string operatingSystem
		{
			get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; }
		}

		// Megabytes.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		// Megabytes: nothing is rendered here, so none.
		public static int graphicsMemorySize
		{
			get { return 0; }
		}
	}

	// Editor attributes: they only mark fields and methods.
	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Log("Warning: " + message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Log("Error: " + message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			Log("Exception: " + exception);
		}
	}

	// Loads text assets from the Resources folder beside the game (and logs them), prefabs the host
	// registered, and blank placeholders for art.
	public static class Resources
	{
		private static readonly string[] TEXT_EXTENSIONS = { ".xml", ".txt", ".json", ".bytes" };

		public static Object Load(string path)
		{
			GameObject prefab = Engine.GetPrefab(path);
			if (prefab != null)
			{
				return prefab;
			}
			foreach (string extension in TEXT_EXTENSIONS)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (File.Exists(file))
				{
					Debug.LogFormat("Resources: {0}{1}", path, extension);
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			T asset = Load(path) as T;
			// When nothing is found, this stub makes a blank asset of that name for any type but a
			// component or GameObject; Unity returns null.
			if (asset == null && !string.IsNullOrEmpty(path) && !typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(GameObject))
			{
				asset = (T)Activator.CreateInstance(typeof(T), true);
				asset.name = Path.GetFileName(path);
			}
			return asset;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Done at once here; Unity's unload finishes over later frames.
			return new AsyncOperation { isDone = true };
		}
	}

	public class TextAsset : Object
	{
		internal TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}

	public class Texture : Object
	{
	}

	public enum TextureFormat
	{
		RGBA32 = 4
	}

	// A texture drawn by a native plugin: here it only keeps the native handle it is given.
	public class Texture2D : Texture
	{
		private IntPtr m_nativeTexture;

		public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
		{
			return new Texture2D { m_nativeTexture = nativeTex };
		}

		public void UpdateExternalTexture(IntPtr nativeTex)
		{
			m_nativeTexture = nativeTex;
		}
	}

	// The render thread of native plugins: nothing is rendered here.
	public static class GL
	{
		public static void IssuePluginEvent(int eventID)
		{
		}
	}

	public class AudioClip : Object
	{
		// A blank clip lasts one second.
		public float length
		{
			get { return 1.0f; }
		}
	}

	// Keeps its properties; color is "_Color" (white until set) and mainTexture "_MainTex", as Unity's.
	public class Material : Object
	{
		private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

		public Material()
		{
		}

		// A copy with the source's shader and properties.
		public Material(Material source)
		{
			m_properties = new Dictionary<string, object>(source.m_properties);
			shader = source.shader;
		}

		public Color color
		{
			get
			{
				object value;
				return m_properties.TryGetValue("_Color", out value) ? (Color)value : Color.white;
			}
			set { m_properties["_Color"] = value; }
		}

		public Texture mainTexture
		{
			get
			{
				object value;
				return m_properties.TryGetValue("_MainTex", out value) ? (Texture)value : null;
			}
			set { m_properties["_MainTex"] = value; }
		}

		public Shader shader { get; set; }

		public void SetColor(string propertyName, Color value)
		{
			m_properties[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			object value;
			return m_properties.TryGetValue(propertyName, out value) ? (Color)value : default(Color);
		}

		public void SetTexture(string propertyName, Texture value)
		{
			m_properties[propertyName] = value;
		}
	}

	// A shader is known by its name only.
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Never null here; Unity returns null for a shader it cannot find.
			return new Shader { name = name };
		}
	}

	// A mesh is only its bounds here.
	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	// No copy per renderer is made here: material and sharedMaterial are the same material.
	public class Renderer : Component
	{
		private Material m_material;

		public bool enabled { get; set; } = true;

		public Material[] materials
		{
			get { return m_material != null ? new[] { m_material } : new Material[0]; }
		}

		// The world-space box around the mesh beside it; a point at its position with none.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return transform.TransformBounds(filter.sharedMesh.bounds);
			}
		}

		// Whether any enabled camera has it in view; nothing hides it behind something else.
		public bool isVisible
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy)
				{
					return false;
				}
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.enabled && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), bounds))
					{
						return true;
					}
				}
				return false;
			}
		}

		public Material material
		{
			get { return m_material; }
			set { m_material = value; }
		}

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// A skinned renderer keeps its own mesh, with no mesh filter beside it.
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	// 3D text: nothing is drawn; it keeps its colour.
	public class TextMesh : Component
	{
		public Color color { get; set; } = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60.0f;

		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.tag == "MainCamera" && camera.enabled)
					{
						return camera;
					}
				}
				return null;
			}
		}
	}

	public class AudioListener : Behaviour
	{
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public class AudioSource : Behaviour
	{
		private bool m_playing;
		private float m_time;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1.0f;
		public float pitch { get; set; } = 1.0f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1.0f;
		public float maxDistance { get; set; } = 500.0f;
		public AudioRolloffMode rolloffMode { get; set; }

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void Play()
		{
			m_playing = clip != null;
			m_time = 0.0f;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Pause()
		{
			m_playing = false;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			// Pitch is ignored, so a clip ends after its length in real seconds; in Unity a higher
			// pitch plays it faster.
			if (m_playing && !loop && (m_time += Time.unscaledDeltaTime) >= clip.length)
			{
				m_playing = false;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;

		public float normalizedTime { get; internal set; }

		public bool IsName(string name)
		{
			return m_name == name;
		}
	}

	// Remembers the state asked for, and logs a change of state; a state plays for one second of game time.
	public class Animator : Behaviour
	{
		private string m_state;
		private float m_time;
		private System.Collections.Generic.Dictionary<string, bool> m_bools = new System.Collections.Generic.Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			// Kept but never read here; in Unity parameters drive the controller's transitions.
			m_bools[name] = value;
		}

		public void Play(string stateName)
		{
			if (stateName != m_state)
			{
				Debug.LogFormat("{0}: animation {1}", transform.root.name, stateName);
			}
			m_state = stateName;
			m_time = 0.0f;
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			// Switches at once, ignoring transitionDuration, and IsInTransition is always false;
			// Unity blends the states over that time.
			Play(stateName);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { m_name = m_state, normalizedTime = m_time };
		}

		internal override void EngineUpdate(float deltaTime)
		{
			m_time += deltaTime;
		}
	}

	// A light: nothing is lit; it keeps its settings.
	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1.0f;
	}

	// The view of a camera as six planes facing inward: near 0.3, far 1000, and sides at half its field of
	// view each way, one eye's square view.
	public static class GeometryUtility
	{
		private const float NEAR = 0.3f;
		private const float FAR = 1000.0f;

		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			float half = camera.fieldOfView * 0.5f * Mathf.Deg2Rad;
			float cos = Mathf.Cos(half), sin = Mathf.Sin(half);
			return new[]
			{
				new Plane(t.rotation * new Vector3(cos, 0, sin), t.position),
				new Plane(t.rotation * new Vector3(-cos, 0, sin), t.position),
				new Plane(t.rotation * new Vector3(0, cos, sin), t.position),
				new Plane(t.rotation * new Vector3(0, -cos, sin), t.position),
				new Plane(t.forward, t.position + t.forward * NEAR),
				new Plane(-t.forward, t.position + t.forward * FAR)
			};
		}

		// False when the box lies wholly behind any of the planes.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal, min = bounds.min, max = bounds.max;
				Vector3 farthest = new Vector3(n.x >= 0 ? max.x : min.x, n.y >= 0 ? max.y : min.y, n.z >= 0 ? max.z : min.z);
				if (plane.GetDistanceToPoint(farthest) < 0)
				{
					return false;
				}
			}
			return true;
		}
	}

	// An asset bundle downloaded from the ad server. Its bytes are not read: each model asked for by name is
	// a blank one of that name, a mesh of unit bounds with a renderer, not in any scene until instantiated.
	// As in Unity, the same bundle (here: the same bytes) cannot be loaded again until it is unloaded.
	public class AssetBundle : Object
	{
		private static readonly HashSet<string> s_loaded = new HashSet<string>();
		private string m_contents;

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null || binary.Length == 0 || !s_loaded.Add(Convert.ToBase64String(binary)))
			{
				return null;
			}
			return new AssetBundle { m_contents = Convert.ToBase64String(binary) };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_loaded.Remove(m_contents);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			if (typeof(T) != typeof(GameObject))
			{
				return null;
			}
			return (T)(Object)Engine.BuildPrefab(() =>
			{
				GameObject model = new GameObject(name);
				model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, Vector3.one) };
				model.AddComponent<MeshRenderer>().material = new Material();
				return model;
			});
		}
	}

	// Legacy animation component; clips are art and there are none.
	public class Animation : Behaviour
	{
		public bool isPlaying
		{
			get { return false; }
		}

		public bool Play()
		{
			return false;
		}

		public void Rewind()
		{
		}
	}

	// Particles are rendering; a system is alive while it plays.
	public class ParticleSystem : Component
	{
		private bool m_playing;

		public bool IsAlive()
		{
			// False as soon as Stop is called; in Unity a stopped system stays alive until its
			// particles die.
			return m_playing;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Clear()
		{
		}
	}

	// Editor drawing: nothing is drawn here.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }

		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale) { }
	}

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1.0f;
	}
}

namespace UnityEngine.Rendering
{
	// Imported by the debug panel's scripts, which use nothing from it.
	public enum ShadowCastingMode
	{
		Off,
		On
	}
}

namespace UnityEngine.Analytics
{
	// Unity's analytics service: the events are logged.
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData)
		{
			Debug.LogFormat("Analytics: {0}{1}", customEventName, eventData != null ? " " + string.Join(", ", System.Linq.Enumerable.Select(eventData, pair => pair.Key + "=" + pair.Value)) : string.Empty);
		}
	}
}
