// Stand-in for the Unity engine (not Unity itself): application, screen, input, time, logging,
// resources, 2D physics components, audio and the legacy GUI components, with only the members
// the game, the player, the examples and the tests call.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxEditor = 16 }

	public static class Application
	{
		/// <summary>Set by the host (the player's --platform).</summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		/// <summary>Set by the host (the player's --data).</summary>
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static int targetFrameRate = -1;

		public static bool isEditor
		{
			get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; }
		}

		/// <summary>The scene changes at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
	}

	/// <summary>The host sets the screen (the player's --screen and --dpi).</summary>
	public static class Screen
	{
		public static int width = 640;
		public static int height = 1136;
		public static float dpi = 326;
	}

	public static class Input
	{
		static bool button;
		static bool pressed;

		public static Vector3 mousePosition { get; private set; }

		internal static void Set(bool down, Vector3 position)
		{
			pressed = down && !button;
			button = down;
			mousePosition = position;
		}

		public static bool GetMouseButtonDown(int index) { return index == 0 && pressed; }
		public static bool GetMouseButton(int index) { return index == 0 && button; }
	}

	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		/// <summary>The fixed step of one frame at 60 frames a second.</summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public static class Debug
	{
		/// <summary>Host hook: every line logged, with its level.</summary>
		public static event Action<string, string> Logged;

		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }

		static void Write(string level, object message)
		{
			string text = (message ?? "Null").ToString().Replace("\r", "").Replace("\n", "\\n");
			Console.WriteLine("[" + level + "] " + text);
			Logged?.Invoke(level, text);
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Finds Resources/PATH.mat beside the program; a missing file gives null.</summary>
		public static T Load<T>(string path) where T : Object
		{
			Object asset;
			if (!loaded.TryGetValue(path, out asset) && typeof(T) == typeof(Material))
			{
				if (File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".mat")))
					asset = loaded[path] = new Material { name = Path.GetFileName(path) };
			}
			return asset as T;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Component { }

	public class MeshCollider : Collider { }

	public class Sprite : Object { }

	public class Font : Object { }

	// -- 2D physics ----------------------------------------------------------------------

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1;
		public bool isKinematic;
		public Vector2 velocity;

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += force * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);
		}

		/// <summary>Rotation is ignored.</summary>
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { }
	}

	public class PhysicsMaterial2D : Object { }

	public class Collision2D { }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	/// <summary>Its bounds are centred on its object's position, its size times the lossy scale;
	/// rotation is ignored.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(size.x * scale.x, size.y * scale.y, 0));
			}
		}
	}

	// -- Audio ---------------------------------------------------------------------------

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name };
		}
	}

	/// <summary>Plays nothing: no sound device here.</summary>
	public class AudioSource : Behaviour
	{
		public bool mute;

		public bool isPlaying { get { return false; } }

		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	// -- Legacy GUI and canvas -----------------------------------------------------------

	public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4, LowerLeft = 6 }

	public enum TextAlignment { Left, Center }

	public class GUILayer : Behaviour { }

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment alignment = TextAlignment.Left;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
	}

	public class CanvasRenderer : Component { }
}
