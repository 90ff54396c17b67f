// Stand-in for the rest of the Unity engine API the scripts call (UnityEngine): math types, plain physics,
// Time, Input, Screen, PlayerPrefs, Random, Resources, Application, Debug and the render/asset types as
// blank placeholders. Not the engine: a plain replacement that lets the game's scripts run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		/// <summary>
		/// Any index other than 0 or 1 gives z here, and there is no setter; Unity's indexer can
		/// also set a component, and it throws IndexOutOfRangeException for an index outside 0 to
		/// 2.
		/// </summary>
		public float this[int index] { get { return index == 0 ? x : index == 1 ? y : z; } }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		/// <summary>
		/// Here only an exact zero length gives zero, whereas Unity also returns zero for lengths
		/// below a small epsilon.
		/// </summary>
		public Vector3 normalized { get { float m = magnitude; return m > 0 ? this / m : zero; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000})", r, g, b, a); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Vector3 min { get { return center - size / 2; } }
		public Vector3 max { get { return center + size / 2; } }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		/// <summary>
		/// Only "Default" gives a layer here, 0, and every other name gives -1; Unity also returns
		/// the index of its built-in and user-defined layers.
		/// </summary>
		public static int NameToLayer(string layerName) { return layerName == "Default" ? 0 : -1; }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public class Camera : Behaviour { }
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }

	public class Material
	{
		public Texture mainTexture;
		/// <summary>
		/// The property name is ignored here, so the texture always becomes mainTexture; Unity sets
		/// only the named shader property.
		/// </summary>
		public void SetTexture(string propertyName, Texture texture) { mainTexture = texture; }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
		/// <summary>
		/// These bounds come only from the transform's position and scale, as if a unit box;
		/// Unity's renderer bounds enclose the mesh or sprite actually drawn.
		/// </summary>
		public Bounds bounds { get { var s = transform.lossyScale; return new Bounds { center = transform.position, size = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) }; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class Collider : Component { }

	/// <summary>An axis-aligned box from its transform's position and scale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return Box(-1); } }
		internal Vector3 Max { get { return Box(1); } }
		Vector3 Box(float side)
		{
			var s = transform.lossyScale;
			var c = transform.position + Vector3.Scale(s, center);
			return c + Vector3.Scale(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), size) * (side / 2);
		}
		internal bool Under(Vector3 p) { var a = Min; var b = Max; return p.x >= a.x && p.x <= b.x && p.z >= a.z && p.z <= b.z; }
	}

	public class Collision
	{
		public Collider collider;
	}

	/// <summary>
	/// Each physics step the body moves by its velocity, rests on the collider under it, falls where there is
	/// none, is stopped horizontally by a collider ahead, and sends OnCollisionEnter when it lands on a new one.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		Collider ground;

		internal void Step(float dt, List<BoxCollider> colliders)
		{
			var p = transform.position;
			var next = p + new Vector3(velocity.x, 0, velocity.z) * dt;
			if (colliders.Any(c => c.Under(next) && c.Max.y > p.y + 0.5f && c.Min.y < p.y + 1f))
			{
				next = p;
				velocity = new Vector3(0, velocity.y, 0);
			}
			var below = colliders.Where(c => c.Under(next) && c.Max.y <= p.y + 0.01f).OrderByDescending(c => c.Max.y).FirstOrDefault();
			velocity.y -= 9.81f * dt;
			next.y = p.y + velocity.y * dt;
			Collider landed = null;
			if (below != null && next.y <= below.Max.y)
			{
				next.y = below.Max.y;
				velocity.y = 0;
				landed = below;
			}
			transform.position = next;
			if (landed != null && landed != ground) gameObject.SendMessage("OnCollisionEnter", new Collision { collider = landed });
			ground = landed;
		}
	}

	public static class Physics
	{
		static List<BoxCollider> Colliders() { return Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>().ToList(); }

		internal static void Step(float dt)
		{
			var colliders = Colliders();
			foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody))) body.Step(dt, colliders);
		}

		/// <summary>The nearest hit on an active box collider of the mask's layers.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (var box in Colliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0))
			{
				float near = 0, far = distance;
				var min = box.Min; var max = box.Max;
				for (int axis = 0; axis < 3 && near <= far; axis++)
				{
					float o = ray.origin[axis], d = ray.direction[axis], lo = min[axis], hi = max[axis];
					if (d == 0) { if (o < lo || o > hi) near = far + 1; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < hitInfo.distance)
					hitInfo = new RaycastHit { distance = near, point = ray.origin + ray.direction * near, collider = box };
			}
			return hitInfo.collider != null;
		}
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Return, Escape, A, D }

	/// <summary>The host sets the keys held, mouse button 0 and the mouse position for the next frame.</summary>
	public static class Input
	{
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static bool mouseButton;
		public static Vector3 mousePosition;
		static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
		static bool lastMouseButton;

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
		public static bool GetKeyUp(string name) { return GetKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }
		/// <summary>
		/// Only button 0 is tracked here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButton && !lastMouseButton; }

		internal static void Advance() { lastKeys = new HashSet<KeyCode>(keys); lastMouseButton = mouseButton; }
		internal static void Reset() { keys.Clear(); mouseButton = false; Advance(); }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static bool showCursor = true;
	}

	/// <summary>Kept in memory; with a file named by the host, loaded from it and written back on Save as key=value lines.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path))
				foreach (var line in File.ReadAllLines(path).Where(l => l.Contains('=')))
					values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.ContainsKey(key) ? int.Parse(values[key]) : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value.ToString(); }
		public static string GetString(string key, string defaultValue = "") { return values.ContainsKey(key) ? values[key] : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void Save() { if (file != null) File.WriteAllLines(file, values.Select(v => v.Key + "=" + v.Value)); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int seed { set { random = new System.Random(value); } }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + random.Next(1000001) / 1000000f * (max - min); }
		public static float RandomRange(float min, float max) { return Range(min, max); }
	}

	public static class Resources
	{
		/// <summary>A TextAsset from Resources/&lt;path&gt;.json beside the program, else null.</summary>
		public static Object Load(string path)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	public enum SystemLanguage { English, Portuguese, Spanish, Unknown }

	public static class Application
	{
		public static event Action quitting;
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.GetCultureInfo(CultureInfo.CurrentCulture.TwoLetterISOLanguageName).EnglishName, out language) ? language : SystemLanguage.Unknown;
			}
		}
		/// <summary>
		/// Here the URL is only printed; Unity's OpenURL hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("Open URL " + url); }
		/// <summary>
		/// Here this is internal and only raises quitting; Unity's public Application.Quit also
		/// ends the player.
		/// </summary>
		internal static void Quit() { if (quitting != null) quitting(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}
}
