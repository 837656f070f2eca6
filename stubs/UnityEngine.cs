// Stand-in for the Unity engine (namespace UnityEngine): only the types and members that the scripts and the
// example host call. The host builds the scene in code and calls Engine.Frame() once a frame; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum KeyCode { None, Escape }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum ForceMode { Acceleration }

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x=x; this.y=y; this.z=z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return MathF.Sqrt(x*x+y*y+z*z); } }
		public Vector3 normalized { get { return magnitude>1e-5f ? this*(1/magnitude) : zero; } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x*f, a.y*f, a.z*f); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return a+(b-a)*Math.Clamp(t, 0f, 1f);
		}

		// Turns from a toward b in the x-y plane, where the game lives, the shorter way; the length goes
		// from a's to b's. A zero vector has no direction, so then it is a plain Lerp.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t=Math.Clamp(t, 0f, 1f);
			if(a.magnitude<1e-5f || b.magnitude<1e-5f) {
				return Lerp(a, b, t);
			}
			float from=MathF.Atan2(a.y, a.x);
			float turn=MathF.IEEERemainder(MathF.Atan2(b.y, b.x)-from, 2*MathF.PI);
			float length=a.magnitude+(b.magnitude-a.magnitude)*t;
			return new Vector3(MathF.Cos(from+turn*t)*length, MathF.Sin(from+turn*t)*length, a.z+(b.z-a.z)*t);
		}

		public override string ToString() {
			return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
		}
	}

	public struct Vector4 {
		public float x, y, z, w;

		public static implicit operator Vector4(Color c) { return new Vector4 { x=c.r, y=c.g, z=c.b, w=c.a }; }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r=r; this.g=g; this.b=b; this.a=a;
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x=x; this.y=y; this.z=z; this.w=w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// Turns about z alone: the scripts only turn in the x-y plane.
		public static Quaternion Euler(Vector3 euler) {
			float half=euler.z*MathF.PI/360;
			return new Quaternion(0, 0, MathF.Sin(half), MathF.Cos(half));
		}

		public static Quaternion Inverse(Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w*b.x+a.x*b.w+a.y*b.z-a.z*b.y, a.w*b.y-a.x*b.z+a.y*b.w+a.z*b.x,
				a.w*b.z+a.x*b.y-a.y*b.x+a.z*b.w, a.w*b.w-a.x*b.x-a.y*b.y-a.z*b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u=new Vector3(q.x, q.y, q.z);
			Vector3 t=Cross(u, v)*2;
			return v+t*q.w+Cross(u, t);
		}

		static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y*b.z-a.z*b.y, a.z*b.x-a.x*b.z, a.x*b.y-a.y*b.x);
		}
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return MathF.Sin(f); }
	}

	public static class Random {
		static System.Random random=new System.Random();

		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Time {
		public static float deltaTime { get { return 0.02f; } }
	}

	public static class Screen {
		public static int width=960;
		public static int height=640;
	}

	// Set by the host for one frame.
	public static class Input {
		public static Vector3 mousePosition;
		public static KeyCode keyDown;
		public static int mouseButtonDown=-1;

		public static bool GetKeyDown(KeyCode key) { return key==keyDown; }
		public static bool GetMouseButtonDown(int button) { return button==mouseButtonDown; }
	}

	public static class Application {
		public static bool hasQuit;

		public static void Quit() { hasQuit=true; }
	}

	public static class PlayerPrefs {
		static string file=Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, int> prefs;

		// The file Save writes; setting it reads what was saved there.
		public static string path { get { return file; } set { file=value; prefs=null; } }

		static Dictionary<string, int> Prefs {
			get {
				if(prefs==null) {
					prefs=File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
						: new Dictionary<string, int>();
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue) {
			int value;
			return Prefs.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Prefs[key]=value; }
		public static void Save() { File.WriteAllLines(file, Prefs.Select(p => p.Key+"="+p.Value)); }
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds=seconds; }
	}

	public class Object {
		static int lastId;
		readonly int id=++lastId;
		public string name;

		public int GetInstanceID() { return id; }

		// Copies the object, its children and their components into the scene, active, as "name(Clone)".
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy=Copy((GameObject)original, null);
			copy.name=original.name+"(Clone)";
			copy.active=true;
			copy.transform.position=position;
			copy.transform.rotation=rotation;
			Engine.Sweep();
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy=new GameObject(original.name) { tag=original.tag, active=original.active };
			Transform from=original.transform, to=copy.transform;
			to.parent=parent;
			to.localPosition=from.localPosition;
			to.localRotation=from.localRotation;
			to.localScale=from.localScale;
			foreach(Component component in original.components) {
				copy.components.Add(component.Clone(copy));
			}
			foreach(Transform child in from.children.ToList()) {
				Copy(child.gameObject, to);
			}
			return copy;
		}

		public static void Destroy(Object obj) {
			GameObject gone=(GameObject)obj;
			gone.active=false;
			Engine.Sweep();
			gone.transform.parent=null;
			Engine.objects.RemoveAll(g => {
				for(Transform t=g.transform; t!=null; t=t.parent) {
					if(t==gone.transform) return true;
				}
				return false;
			});
		}

		public static T FindObjectOfType<T>() where T : Object {
			return Engine.Live<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object {
		public string tag="Untagged";
		internal bool active=true;
		internal readonly List<Component> components=new List<Component>();
		public readonly Transform transform;

		public GameObject(string name) {
			this.name=name;
			transform=new Transform { gameObject=this };
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent==null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			active=value;
			Engine.Sweep();
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T>() where T : Component, new() {
			T component=new T { gameObject=this };
			components.Add(component);
			return component;
		}

		public bool CompareTag(string tag) { return this.tag==tag; }

		public void SendMessage(string methodName, SendMessageOptions options) {
			SendMessage(methodName, null, options);
		}

		// Calls the method of that name, private ones too, on every script of the object.
		public void SendMessage(string methodName, object value=null, SendMessageOptions options=SendMessageOptions.RequireReceiver) {
			bool received=false;
			foreach(MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				received|=behaviour.Call(methodName, value);
			}
			if(!received && options==SendMessageOptions.RequireReceiver) {
				Console.WriteLine("SendMessage "+methodName+" has no receiver on "+name);
			}
		}

		// An active object by name, or by a "Parent/Child" path.
		public static GameObject Find(string name) {
			string[] path=name.Split('/');
			return Engine.Live().FirstOrDefault(g => {
				Transform t=g.transform;
				for(int i=path.Length-1; i>=0; i--, t=t.parent) {
					if(t==null || t.gameObject.name!=path[i]) return false;
				}
				return true;
			});
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return Engine.Live().Where(g => g.tag==tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }

		public void SendMessage(string methodName, SendMessageOptions options=SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, null, options);
		}

		internal Component Clone(GameObject owner) {
			Component copy=(Component)MemberwiseClone();
			copy.gameObject=owner;
			MonoBehaviour behaviour=copy as MonoBehaviour;
			if(behaviour!=null) {
				behaviour.started=behaviour.enabled=false;
			}
			return copy;
		}
	}

	// Position and rotation compose through the parents; scale is the object's own.
	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children=new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation=Quaternion.identity;
		public Vector3 localScale=new Vector3(1, 1, 1);

		// A new parent keeps the world place.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p=position;
				Quaternion r=rotation;
				if(parentTransform!=null) parentTransform.children.Remove(this);
				parentTransform=value;
				if(value!=null) value.children.Add(this);
				position=p;
				rotation=r;
			}
		}

		public Vector3 position {
			get { return parent==null ? localPosition : parent.position+parent.rotation*localPosition; }
			set { localPosition=parent==null ? value : Quaternion.Inverse(parent.rotation)*(value-parent.position); }
		}

		public Quaternion rotation {
			get { return parent==null ? localRotation : parent.rotation*localRotation; }
			set { localRotation=parent==null ? value : Quaternion.Inverse(parent.rotation)*value; }
		}

		public Vector3 up {
			get { return rotation*Vector3.up; }
			set { rotation=Quaternion.Euler(new Vector3(0, 0, MathF.Atan2(-value.x, value.y)*180/MathF.PI)); }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		// A direct child by name, inactive ones too.
		public Transform FindChild(string name) { return children.Find(c => c.gameObject.name==name); }

		public void Rotate(Vector3 eulers) { localRotation=localRotation*Quaternion.Euler(eulers); }
	}

	public class MonoBehaviour : Component {
		internal bool started, enabled;
		const BindingFlags Any=BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic;

		// A message by name, as the engine and SendMessage deliver it; an exception in it is printed.
		internal bool Call(string methodName, object value=null) {
			MethodInfo method=GetType().GetMethod(methodName, Any);
			if(method==null) {
				return false;
			}
			try {
				method.Invoke(this, method.GetParameters().Length==0 ? null : new object[] { value });
			} catch(TargetInvocationException e) {
				Console.WriteLine(e.InnerException);
			}
			return true;
		}

		// Runs the first step at once; the rest as the engine's frames come.
		public void StartCoroutine(IEnumerator routine) {
			Engine.StartCoroutine(this, routine);
		}

		public void StartCoroutine(string methodName) {
			StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Any).Invoke(this, null));
		}

		public void Invoke(string methodName, float time) {
			StartCoroutine(CallLater(methodName, time));
		}

		IEnumerator CallLater(string methodName, float time) {
			yield return new WaitForSeconds(time);
			Call(methodName);
		}
	}

	public class Camera : Component {
		public float orthographicSize=5f;

		public static Camera main { get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(); } }

		// Orthographic: the screen is 2 * orthographicSize high around the camera; z is the distance ahead.
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector3 c=transform.position;
			float height=2*orthographicSize;
			return new Vector3(c.x+(position.x/Screen.width-0.5f)*height*Screen.width/Screen.height,
				c.y+(position.y/Screen.height-0.5f)*height, c.z+position.z);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			return new Ray { origin=ScreenToWorldPoint(new Vector3(position.x, position.y, 0)) };
		}
	}

	// Looks along z, as an orthographic camera does.
	public struct Ray {
		public Vector3 origin;
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public GameObject gameObject;
		public Rigidbody rigidbody;
		public Transform transform;
		public ContactPoint[] contacts;
	}

	// A box of its object's scale, for the ray. There is no collision detection: the host delivers collisions.
	public class Collider : Component {
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool isKinematic;

		public void AddForce(Vector3 force, ForceMode mode) {
			velocity=velocity+force*Time.deltaTime;
		}
	}

	public static class Physics {
		public static Vector3 gravity=new Vector3(0, -9.81f, 0);

		// The nearest collider ahead of the ray whose box holds the ray's x and y.
		public static bool Raycast(Ray ray, out RaycastHit hit) {
			hit=new RaycastHit();
			foreach(Collider collider in Engine.Live<Collider>()) {
				Vector3 p=collider.transform.position, size=collider.transform.localScale;
				float distance=p.z-ray.origin.z;
				if(distance>=0 && Math.Abs(ray.origin.x-p.x)<=size.x/2 && Math.Abs(ray.origin.y-p.y)<=size.y/2
					&& (hit.collider==null || distance<hit.distance)) {
					hit.collider=collider;
					hit.distance=distance;
				}
			}
			return hit.collider!=null;
		}

		// The host decides what collides, so there is nothing to ignore.
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
		}
	}

	public class TextMesh : Component {
		public string text="";
		public Color color=new Color(1, 1, 1, 1);
	}

	public class GUIText : Component {
		public string text="";
	}

	// A blank placeholder: there is no sound here, only its name.
	public class AudioClip : Object {
		public AudioClip(string name) { this.name=name; }
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool loop;

		public void Play() { Console.WriteLine("audio: plays "+clip.name+(loop ? " (loop)" : "")); }
		public void Stop() { Console.WriteLine("audio: stops "+clip.name); }
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("audio: plays once "+clip.name); }
	}

	// The host's side of the engine: the scene's objects, the coroutines, and one frame at a time.
	public static class Engine {
		internal static List<GameObject> objects=new List<GameObject>();
		static List<Routine> routines=new List<Routine>();
		static int frame;
		static bool running;

		class Routine {
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int due;
		}

		// An empty scene for the host to build; its first frame enables and starts it.
		public static void Reset() {
			objects.Clear();
			routines.Clear();
			frame=0;
			running=false;
			Application.hasQuit=false;
		}

		public static List<GameObject> Live() {
			return objects.Where(g => g.activeInHierarchy).ToList();
		}

		// The components of type T on active objects.
		internal static List<T> Live<T>() {
			return Live().SelectMany(g => g.components).OfType<T>().ToList();
		}

		// OnEnable for each script whose object has become active; a script whose object is no longer
		// active loses its coroutines.
		internal static void Sweep() {
			if(!running) {
				return;
			}
			foreach(MonoBehaviour behaviour in objects.ToList().SelectMany(g => g.components).OfType<MonoBehaviour>()) {
				bool active=behaviour.gameObject.activeInHierarchy;
				if(active && !behaviour.enabled) {
					behaviour.enabled=true;
					behaviour.Call("OnEnable");
				} else if(!active && behaviour.enabled) {
					behaviour.enabled=false;
					routines.RemoveAll(r => r.owner==behaviour);
				}
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps) {
			Routine routine=new Routine { owner=owner, steps=steps };
			if(Step(routine)) {
				routines.Add(routine);
			}
		}

		// One step; then yield null or a number waits a frame, WaitForSeconds waits game time.
		static bool Step(Routine routine) {
			try {
				if(!routine.steps.MoveNext()) {
					return false;
				}
			} catch(Exception e) {
				Console.WriteLine(e);
				return false;
			}
			WaitForSeconds wait=routine.steps.Current as WaitForSeconds;
			routine.due=frame+(wait==null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.seconds/Time.deltaTime-0.001f)));
			return true;
		}

		public static void Frame() {
			running=true;
			Sweep();
			Each(null);
			Each("FixedUpdate");
			foreach(Rigidbody body in Live<Rigidbody>().Where(b => !b.isKinematic)) {
				body.velocity=body.velocity+Physics.gravity*Time.deltaTime;
				body.transform.position=body.transform.position+body.velocity*Time.deltaTime;
			}
			Each("Update");
			foreach(Routine routine in routines.Where(r => r.due<=frame).ToList()) {
				if(routines.Contains(routine) && !Step(routine)) {
					routines.Remove(routine);
				}
			}
			Each("LateUpdate");
			frame++;
			Input.keyDown=KeyCode.None;
			Input.mouseButtonDown=-1;
		}

		// Start once before a script's first message, then the message.
		static void Each(string message) {
			foreach(MonoBehaviour behaviour in Live<MonoBehaviour>()) {
				if(!behaviour.gameObject.activeInHierarchy) {
					continue;
				}
				if(!behaviour.started) {
					behaviour.started=true;
					behaviour.Call("Start");
				}
				if(message!=null) {
					behaviour.Call(message);
				}
			}
		}
	}
}
