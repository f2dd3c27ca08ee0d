// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems and
// UnityEngine.SceneManagement). Not the engine: a plain replacement that lets the game's scripts run.
// It holds objects and components, calls the scripts' messages in Unity's frame order, steps a plain 2D
// physics with trigger and collision messages, and keeps Animator states, input, time, PlayerPrefs (in a
// file), the player log, coroutines, the boxes OnGUI draws and a main-thread context. Engine is the
// host's handle: it registers the scene builder, runs frames and sets touches; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 right => new Vector2(1, 0);
		public static Vector2 left => new Vector2(-1, 0);
		public static Vector2 up => new Vector2(0, 1);
		public static Vector2 down => new Vector2(0, -1);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Cross(u, v) * 2;
			return v + t * q.w + Cross(u, t);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		/// <summary>Rotates z degrees about z, then x about x, then y about y, as Unity does.</summary>
		public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

		static Quaternion Axis(float ax, float ay, float az, float degrees)
		{
			double half = degrees * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.Rotate(q, v);
	}

	/// <summary>Translation, rotation and scale; enough for the GUI matrix.</summary>
	public struct Matrix4x4
	{
		Vector3 t, s;
		Quaternion q;
		public static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, new Vector3(1, 1, 1));
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => new Matrix4x4 { t = pos, q = q, s = s };
		public Vector3 MultiplyPoint(Vector3 p) => t + q * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f);
		public static Color green => new Color(0, 1, 0);
		public static bool operator ==(Color l, Color m) => l.r == m.r && l.g == m.g && l.b == m.b && l.a == m.a;
		public static bool operator !=(Color l, Color m) => !(l == m);
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => (r, g, b, a).GetHashCode();
	}

	public static class Mathf
	{
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) => random.Next(min, max);
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public static class Time
	{
		public static float timeScale = 1;
		/// <summary>One frame is 0.02 s of scaled time; inside FixedUpdate it is the fixed step.</summary>
		public static float deltaTime => Engine.fixedStep ? Engine.Step : Engine.Step * timeScale;
	}

	public static class Debug
	{
		public static void Log(object message) => Engine.Log(message);
		public static void LogError(object message) => Engine.Log(message);
	}

	public enum RuntimePlatform { WindowsEditor, WindowsPlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum KeyCode { Space }
	public enum TouchPhase { Began }
	public enum TextAnchor { UpperLeft, MiddleCenter }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		public static int touchCount => Engine.touches.Count;
		public static Touch GetTouch(int index) => Engine.touches[index];
		/// <summary>
		/// Always false here, unlike Unity, which reports the key or button. Only the touches that
		/// Engine.Tap adds reach the game.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetMouseButtonDown(int button) => false;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed here, unlike Unity, where width and height follow the window or device.
		/// </summary>
		public static int width = 946;
		public static int height = 532;
	}

	public static class Application
	{
		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		/// <summary>
		/// A settable field here, so Host can switch the network; in Unity this property is
		/// read-only.
		/// </summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel { get; internal set; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(int index) => Engine.levelToLoad = index;
	}

	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string> values = new Dictionary<string, string>();

		internal static void Open(string path)
		{
			file = path;
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		static string Get(string key) => values.TryGetValue(key, out string v) ? v : null;

		static void Set(string key, string value)
		{
			values[key] = value;
			if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
		}

		public static int GetInt(string key, int defaultValue) => Get(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue) => Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue) => Get(key) ?? defaultValue;
		public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, value);
	}

	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		/// <summary>
		/// There is no == overload, so a destroyed object still compares unequal to null here,
		/// whereas Unity's == treats it as null. Only this bool conversion sees destruction.
		/// </summary>
		public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

		/// <summary>Copies a GameObject kept out of the scene (a prefab) into the scene.</summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			// Only a GameObject can be copied here (another type throws on the cast), and no Awake
			// runs. Unity copies any Object and calls Awake at once.
			GameObject copy = ((GameObject)(Object)original).Copy(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return (T)(Object)copy;
		}

		/// <summary>Destroys a GameObject at the end of the frame.</summary>
		public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

		/// <summary>Every GameObject, or component of the type, in the scene.</summary>
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			List<GameObject> gos = Engine.objects.Where(g => includeInactive || g.activeInHierarchy).ToList();
			return type == typeof(GameObject) ? gos.ToArray() : gos.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name)
		{
			this.name = name;
			transform = new RectTransform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only flips the flag here: no OnEnable or OnDisable runs, unlike Unity.
		/// </summary>
		public void SetActive(bool value) => active = value;

		public T AddComponent<T>() where T : Component, new()
		{
			// No Awake or OnEnable runs here, unlike Unity; Start comes with the next Wake in
			// Engine.Frame.
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		/// <summary>This object and its descendants, depth first, skipping inactive objects.</summary>
		public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

		internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag, layer = layer, active = active };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components.Where(c => !(c is Transform)))
			{
				copy.components.Add(c.CopyTo(copy));
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Copy(copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

		internal virtual Component CopyTo(GameObject go)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = go;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awake, started;

		public static void print(object message) => Debug.Log(message);

		/// <summary>Runs the routine to its first yield now, the rest in later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				Engine.coroutines.Add((this, routine));
			}
			return new Coroutine();
		}

		internal override Component CopyTo(GameObject go)
		{
			MonoBehaviour c = (MonoBehaviour)base.CopyTo(go);
			c.awake = c.started = false;
			return c;
		}
	}

	public sealed class Coroutine { }

	public sealed class WaitUntil
	{
		internal readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = Quaternion.identity;

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = p;
			}
		}

		public Vector3 position
		{
			// Adds only the parent's position, ignoring its rotation and scale, unlike Unity's
			// transform.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Vector3 right => rotation * Vector3.right;

		public void SetAsLastSibling()
		{
			parentTransform.children.Remove(this);
			parentTransform.children.Add(this);
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	public class RectTransform : Transform { }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;
		public float mass = 1;
		public float drag;
		internal Vector2 force;
		public void AddForce(Vector2 f) => force = force + f;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class Collision2D
	{
		public Collider2D collider { get; }
		public GameObject gameObject => collider.gameObject;
		internal Collision2D(Collider2D other) { collider = other; }
	}

	public static class Physics2D
	{
		public static readonly Vector2 gravity = new Vector2(0, -9.81f);
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignored.Add(pair); else ignored.Remove(pair);
		}

		/// <summary>Moves the bodies, then sends the messages of the overlaps that began in this step.</summary>
		internal static void Step()
		{
			float dt = Engine.Step;
			foreach (Rigidbody2D rb in Object.FindObjectsOfType(typeof(Rigidbody2D), false))
			{
				Vector2 v = rb.velocity + (gravity * rb.gravityScale + rb.force * (1 / rb.mass)) * dt;
				rb.velocity = v * (1 / (1 + rb.drag * dt));
				rb.force = Vector2.zero;
				// Bodies move with no collision response. Solid boxes report OnCollisionEnter2D
				// but carry on through each other, whereas Unity pushes them apart.
				rb.transform.position += (Vector3)(rb.velocity * dt);
			}
			BoxCollider2D[] boxes = Object.FindObjectsOfType(typeof(BoxCollider2D), false).Cast<BoxCollider2D>().Where(b => b.enabled).ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			var begun = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < boxes.Length; i++)
			{
				for (int j = i + 1; j < boxes.Length; j++)
				{
					BoxCollider2D a = boxes[i], b = boxes[j];
					int la = a.gameObject.layer, lb = b.gameObject.layer;
					// Any two enabled boxes can touch, even with no Rigidbody2D on either, unlike
					// Unity, which needs a body. Only the Enter messages are sent, never Stay or
					// Exit.
					if (ignored.Contains((Math.Min(la, lb), Math.Max(la, lb))) || !Overlap(a, b)) continue;
					now.Add((a, b));
					if (!contacts.Contains((a, b))) begun.Add((a, b));
				}
			}
			contacts = now;
			foreach ((Collider2D a, Collider2D b) in begun)
			{
				if (a.isTrigger || b.isTrigger)
				{
					Engine.SendTo(a.gameObject, "OnTriggerEnter2D", b);
					Engine.SendTo(b.gameObject, "OnTriggerEnter2D", a);
				}
				else
				{
					Engine.SendTo(a.gameObject, "OnCollisionEnter2D", new Collision2D(b));
					Engine.SendTo(b.gameObject, "OnCollisionEnter2D", new Collision2D(a));
				}
			}
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
			return Math.Abs(pa.x - pb.x) * 2 < Math.Abs(a.size.x * sa.x) + Math.Abs(b.size.x * sb.x)
				&& Math.Abs(pa.y - pb.y) * 2 < Math.Abs(a.size.y * sa.y) + Math.Abs(b.size.y * sb.y);
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;
		internal AnimatorStateInfo(string state) { this.state = state; }
		public bool IsName(string name) => name == state;
	}

	/// <summary>No controller asset: a trigger or Play goes to the state of that name.</summary>
	public class Animator : Behaviour
	{
		string state = "";
		public void SetTrigger(string name) => state = name;
		public void Play(string stateName) => state = stateName;
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
	}

	public class SpriteRenderer : Behaviour
	{
		public Color color = Color.white;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }

	/// <summary>No renderer: keeps the boxes of the last OnGUI pass, scaled by the matrix and clipped by their groups.</summary>
	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		internal static readonly List<Rect> boxes = new List<Rect>();
		static readonly Stack<(Vector2 origin, Rect clip)> groups = new Stack<(Vector2, Rect)>();

		static (Vector2 origin, Rect clip) Group => groups.Count > 0 ? groups.Peek() : (Vector2.zero, new Rect(-1e9f, -1e9f, 2e9f, 2e9f));

		public static void BeginGroup(Rect position)
		{
			var (origin, clip) = Group;
			groups.Push((origin + new Vector2(position.x, position.y), Clip(origin, position, clip)));
		}

		public static void EndGroup() => groups.Pop();

		public static void Box(Rect position, Texture image)
		{
			var (origin, clip) = Group;
			boxes.Add(Clip(origin, position, clip));
		}

		static Rect Clip(Vector2 origin, Rect r, Rect clip)
		{
			Vector3 a = matrix.MultiplyPoint(new Vector3(origin.x + r.x, origin.y + r.y, 0));
			Vector3 b = matrix.MultiplyPoint(new Vector3(origin.x + r.x + r.width, origin.y + r.y + r.height, 0));
			float x0 = Math.Max(a.x, clip.x), y0 = Math.Max(a.y, clip.y);
			float x1 = Math.Min(b.x, clip.x + clip.width), y1 = Math.Min(b.y, clip.y + clip.height);
			return new Rect(x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0));
		}
	}

	/// <summary>The main thread's context, as Unity has: what is posted runs at the start of the next frame.</summary>
	sealed class MainThreadContext : SynchronizationContext
	{
		readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
		public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

		internal void Run()
		{
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
			{
				Engine.Guard(() => item.Item1(item.Item2));
			}
		}
	}

	/// <summary>The host's handle on the engine: scenes, frames, touches, the files, and what OnGUI drew.</summary>
	public static class Engine
	{
		public const float Step = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> doomed = new List<GameObject>();
		internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static bool fixedStep;
		internal static int levelToLoad = -1;
		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly MainThreadContext context = new MainThreadContext();
		static readonly object logLock = new object();
		static string logFile;
		static double unstepped;

		public static IReadOnlyList<Rect> Boxes => GUI.boxes;

		public static void Register(int level, Action build) => scenes[level] = build;

		/// <summary>Opens the PlayerPrefs and log files and builds scene 0.</summary>
		public static void Start(string prefsFile, string playerLog)
		{
			PlayerPrefs.Open(prefsFile);
			logFile = playerLog;
			Application.loadedLevel = 0;
			scenes[0]();
		}

		/// <summary>Takes an object and its children out of the scene, to be copied by Instantiate.</summary>
		public static GameObject Prefab(GameObject go)
		{
			List<GameObject> tree = go.Tree().ToList();
			objects.RemoveAll(tree.Contains);
			return go;
		}

		/// <summary>Quitting unloads the scene: OnDestroy runs, as Unity does.</summary>
		public static void Quit() => Kill(objects.ToList());

		/// <summary>A touch that begins at this screen position in the next frame.</summary>
		public static void Tap(Vector2 position) => touches.Add(new Touch { phase = TouchPhase.Began, position = position });

		public static void Frame()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			context.Run();
			Wake();
			for (unstepped += Step * Time.timeScale; unstepped > Step * 0.999; unstepped -= Step)
			{
				fixedStep = true;
				Send("FixedUpdate");
				Physics2D.Step();
				fixedStep = false;
				Wake();
			}
			Send("Update");
			foreach (var (owner, routine) in coroutines.ToList())
			{
				// A frame lasts real time in Unity, in which other threads run: a WaitUntil gets up to a frame's worth.
				bool waiting = routine.Current is WaitUntil w && !SpinWait.SpinUntil(w.predicate, (int)(Step * 1000));
				if (owner.gameObject.destroyed || !owner.gameObject.activeInHierarchy || !waiting && !Guard(() => routine.MoveNext()))
				{
					coroutines.Remove((owner, routine));
				}
			}
			GUI.boxes.Clear();
			Send("OnGUI");
			touches.Clear();
			foreach (GameObject go in doomed.ToList())
			{
				Kill(go.Tree().ToList());
			}
			doomed.Clear();
			if (levelToLoad >= 0)
			{
				Application.loadedLevel = levelToLoad;
				levelToLoad = -1;
				Kill(objects.Where(g => !Root(g).kept).ToList());
				scenes[Application.loadedLevel]();
			}
		}

		static GameObject Root(GameObject go) => go.transform.parent == null ? go : Root(go.transform.parent.gameObject);

		static IEnumerable<MonoBehaviour> Behaviours() => objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		/// <summary>Start, once, for every enabled behaviour on an active object that has not started.</summary>
		static void Wake()
		{
			for (bool more = true; more; )
			{
				more = false;
				foreach (MonoBehaviour b in Behaviours().Where(b => b.gameObject.activeInHierarchy))
				{
					// Awake itself is never called, unlike Unity, which calls it before Start.
					// This flag only marks the behaviours that Kill sends OnDestroy.
					b.awake = true;
					if (b.started || !b.enabled) continue;
					b.started = more = true;
					Call(b, "Start", null);
				}
			}
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, message, null);
			}
		}

		internal static void SendTo(GameObject go, string message, object arg)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
			{
				Call(b, message, arg);
			}
		}

		static void Call(MonoBehaviour b, string message, object arg)
		{
			MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) Guard(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
		}

		/// <summary>OnDestroy for the behaviours that were once active, then out of the scene.</summary>
		static void Kill(List<GameObject> gos)
		{
			foreach (GameObject go in gos.Where(g => !g.destroyed))
			{
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awake))
				{
					Call(b, "OnDestroy", null);
				}
				go.destroyed = true;
				objects.Remove(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
		}

		/// <summary>As Unity does, an exception in a script is logged and the frame goes on.</summary>
		internal static bool Guard(Func<bool> action)
		{
			try
			{
				return action();
			}
			catch (Exception e)
			{
				Log(e is TargetInvocationException t ? t.InnerException : e);
				return false;
			}
		}

		internal static void Guard(Action action) => Guard(() => { action(); return true; });

		internal static void Log(object message)
		{
			lock (logLock)
			{
				if (logFile != null) File.AppendAllText(logFile, message + Environment.NewLine);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public TextAnchor alignment;
	}

	/// <summary>
	/// There is no onClick event, unlike Unity's Button; Host's press command calls the handler
	/// instead.
	/// </summary>
	public class Button : Behaviour { }
	public class Image : Behaviour { }

	public class Toggle : Behaviour
	{
		/// <summary>
		/// Setting isOn raises no onValueChanged here, unlike Unity.
		/// </summary>
		public bool isOn;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem { }
}

namespace UnityEngine.SceneManagement
{
	public class SceneManager { }
}
