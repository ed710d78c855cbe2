// A plain stand-in for the Unity engine, which can't run here: no renderer, physics, audio or input
// device. It holds only what the scripts in src/ and the example call, and runs them as the engine
// does: a scene is built, awakened, then played frame by frame (Engine.Frame), with the host (the
// example) setting the input, the screen and the platform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	/// <summary>The host's side of the engine: loading scenes and running frames.</summary>
	public static class Engine {
		/// <summary>Builds the objects of the named scene; set by the host.</summary>
		public static Action<string> buildScene;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<string> levels = new List<string>();
		internal static string pending;
		static List<(IEnumerator routine, float at)> routines = new List<(IEnumerator, float)>();

		/// <summary>Replaces the scene by the named one, then runs Awake on the behaviours of its active objects.</summary>
		public static void Load(string name) {
			objects.Clear();
			routines.Clear();
			GUI.drawn.Clear();
			if (!levels.Contains(name)) levels.Add(name);
			Application.loadedLevelName = name;
			Application.loadedLevel = levels.IndexOf(name);
			buildScene(name);
			foreach (var b in Behaviours()) Call(b, "Awake");
		}

		/// <summary>One frame of dt seconds: Update, coroutines, LateUpdate, OnGUI, then a pending level load.</summary>
		public static void Frame(float dt) {
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Each("Update");
			foreach (var r in routines.ToArray()) {
				if (Time.time >= r.at) {
					routines.Remove(r);
					Resume(r.routine);
				}
			}
			Each("LateUpdate");
			GUI.drawn.Clear();
			Each("OnGUI");
			GUI.click = null;
			Input.mouseUp = false;
			Input.touches.RemoveAll(t => t.phase == TouchPhase.Ended);
			foreach (var t in Input.touches) t.phase = TouchPhase.Stationary;
			if (pending != null) {
				string name = pending;
				pending = null;
				Load(name);
			}
		}

		internal static void Resume(IEnumerator routine) {
			if (routine.MoveNext()) routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
		}

		static MonoBehaviour[] Behaviours() {
			return objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
		}

		static void Each(string method) {
			foreach (var b in Behaviours()) {
				if (!b.gameObject.activeSelf) continue;
				if (!b.started) {
					b.started = true;
					Call(b, "Start");
				}
				Call(b, method);
			}
		}

		internal static void Call(MonoBehaviour b, string method, object value = null) {
			var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
		}
	}

	public class GameObject {
		public string name;
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public AudioSource audio => GetComponent<AudioSource>();
		public GUIText guiText => GetComponent<GUIText>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		/// <summary>Calls the method of that name, public or private, on each MonoBehaviour of an active object.</summary>
		public void SendMessage(string methodName, object value = null) {
			if (!activeSelf) return;
			foreach (var b in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, methodName, value);
		}

		public static GameObject Find(string name) => Engine.objects.Find(o => o.activeSelf && o.name == name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
	}

	public class Component {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string name => gameObject.name;
		public AudioSource audio => gameObject.audio;
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
	}

	public class MonoBehaviour : Component {
		internal bool started;
		/// <summary>Runs the routine up to its first yield; a yielded WaitForSeconds resumes it after that much scaled time.</summary>
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
	}

	/// <summary>No hierarchy: every object is a root, so localPosition is position.</summary>
	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = new Quaternion(N.Quaternion.Identity);
		public Vector3 localPosition { get => position; set => position = value; }
		public Vector3 forward => rotation * Vector3.forward;
		public void Translate(Vector3 translation) => position += rotation * translation;
		public void Rotate(Vector3 axis, float angle) => rotation = rotation * new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.n), angle * Mathf.Deg2Rad));
	}

	public class Collider : Component { }

	public class SphereCollider : Collider {
		public bool isTrigger;
		public float radius = 0.5f;
	}

	public class CharacterController : Collider {
		HashSet<SphereCollider> inside = new HashSet<SphereCollider>();

		/// <summary>Moves the transform and sends OnTriggerEnter to each trigger sphere that it enters.</summary>
		public void Move(Vector3 motion) {
			transform.position += motion;
			foreach (var o in Engine.objects.ToArray()) {
				var s = o.GetComponent<SphereCollider>();
				if (s == null || !s.isTrigger || !o.activeSelf) continue;
				if ((o.transform.position - transform.position).magnitude > s.radius) inside.Remove(s);
				else if (inside.Add(s)) o.SendMessage("OnTriggerEnter", this);
			}
		}
	}

	public class AudioClip { }

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Animator : Component {
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
	}

	/// <summary>Nothing is drawn here.</summary>
	public class ParticleSystem : Component {
		public void Play() { }
	}

	public class GUIText : Component {
		public string text;
	}

	public class Light : Component {
		public float intensity = 1f;
	}

	public class Camera : Component {
		public float fieldOfView = 60f;
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public struct Vector2 {
		public float x, y;
		public static Vector2 zero => new Vector2();
		public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
		internal N.Vector3 n => new N.Vector3(x, y, z);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public float magnitude => n.Length();
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.n);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.n / d);

		/// <summary>Interpolates the direction along the arc and the length linearly; t is clamped to [0,1].</summary>
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp(t, 0f, 1f);
			float la = a.magnitude, lb = b.magnitude;
			float angle = la * lb == 0 ? 0 : MathF.Acos(Mathf.Clamp(N.Vector3.Dot(a.n, b.n) / (la * lb), -1f, 1f));
			if (MathF.Sin(angle) < 1e-5f) return a + (b - a) * t;
			var dir = (a / la * MathF.Sin((1 - t) * angle) + b / lb * MathF.Sin(t * angle)) / MathF.Sin(angle);
			return dir * (la + (lb - la) * t);
		}

		public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
	}

	/// <summary>Unity's conventions: Euler applies z, then x, then y; forward is +z, Y is up.</summary>
	public struct Quaternion {
		internal N.Quaternion q;
		internal Quaternion(N.Quaternion q) { this.q = q; }

		public static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

		public static Quaternion LookRotation(Vector3 forward) {
			var f = N.Vector3.Normalize(forward.n);
			return Euler(-MathF.Asin(f.Y) / Mathf.Deg2Rad, MathF.Atan2(f.X, f.Z) / Mathf.Deg2Rad, 0);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 v) => new Vector3(N.Vector3.Transform(v.n, rotation.q));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
		public static Color red => new Color(1, 0, 0);
		public static Color Lerp(Color x, Color y, float t) {
			t = Mathf.Clamp(t, 0f, 1f);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t) { a = x.a + (y.a - x.a) * t };
		}
		public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() => FormattableString.Invariant($"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})");
	}

	public static class Mathf {
		public const float Deg2Rad = MathF.PI / 180f;
		public static float Abs(float f) => Math.Abs(f);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
	}

	public static class Time {
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	/// <summary>The screen's size in pixels, set by the host.</summary>
	public static class Screen {
		public static int width = 1024;
		public static int height = 768;
	}

	public enum KeyCode { Space, UpArrow, DownArrow, LeftArrow, RightArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum FogMode { Linear }
	public enum TextAnchor { MiddleRight }
	public enum RuntimePlatform { LinuxEditor, LinuxPlayer, WindowsPlayer, OSXPlayer, Android }

	public class Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>Typed input, set by the host: the keys held, the left mouse button and the touches.</summary>
	public static class Input {
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static bool mouseHeld;
		/// <summary>True in the frame after the left button is released.</summary>
		public static bool mouseUp;
		public static Vector3 mousePosition;
		public static List<Touch> touches = new List<Touch>();

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetMouseButton(int button) => mouseHeld;
		public static bool GetMouseButtonUp(int button) => mouseUp;
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
	}

	public static class Application {
		public static string loadedLevelName;
		public static int loadedLevel;
		public static bool isEditor = true;
		public static RuntimePlatform platform = RuntimePlatform.LinuxEditor;
		/// <summary>The load takes effect at the end of the frame.</summary>
		public static void LoadLevel(string name) => Engine.pending = name;
		public static void LoadLevel(int index) => Engine.pending = Engine.levels[index];
	}

	public static class RenderSettings {
		public static Color ambientLight;
		public static FogMode fogMode;
		public static float fogEndDistance;
	}

	/// <summary>Kept in memory.</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static float GetFloat(string key) => values.TryGetValue(key, out object v) && v is float f ? f : 0f;
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void Save() { }
		public static void DeleteAll() => values.Clear();
	}

	public class GUIStyle {
		public int fontSize;
		public TextAnchor alignment;
	}

	public class GUISkin {
		public GUIStyle button = new GUIStyle();
	}

	public static class GUI {
		public static GUISkin skin;
		/// <summary>The buttons drawn in the last OnGUI, with their rects.</summary>
		public static List<(Rect rect, string text)> drawn = new List<(Rect, string)>();
		/// <summary>The label that the host clicks in this frame.</summary>
		public static string click;

		/// <summary>True in the frame in which its label is clicked.</summary>
		public static bool Button(Rect position, string text) {
			drawn.Add((position, text));
			return text == click;
		}
	}
}
