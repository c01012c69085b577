// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the lifecycle the scripts rely on (Awake, OnEnable, Start,
// Update, OnDestroy, coroutines) driven by the Host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;
		public string name { get; set; }


		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		/// <summary>A destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object o) { if (!Dead(o)) Host.QueueDestroy(o, 0f); }
		public static void Destroy(Object o, float delay) { if (!Dead(o)) Host.QueueDestroy(o, delay); }
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		/// <summary>
		/// Only components are searched here, so asking for typeof(GameObject) gives an empty array
		/// in this stub, while Unity returns the active GameObjects.
		/// </summary>
		public static Object[] FindObjectsOfType(Type t)
		{
			return Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
				.Where(c => !c.destroyed && t.IsInstanceOfType(c)).Cast<Object>().ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		bool active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.attach(this);
			components.Add(transform);
			Host.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy) Host.Activated(this);
			else if (was && !activeInHierarchy) Host.Deactivated(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Adds what RequireComponent names first; Awake and OnEnable run at once unless the object is inactive or the scene is being built.</summary>
		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = (Component)Activator.CreateInstance(t, true);
			c.attach(this);
			components.Add(c);
			if (activeInHierarchy) Host.Awaken(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) { return components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c)); }
		public T GetComponentInChildren<T>() { return (T)(object)transform.GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>() { return transform.CollectInChildren<T>(); }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public static GameObject Find(string name) { return Host.Objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
		public static GameObject FindWithTag(string tag) { return Host.Objects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.Objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	public class Component : Object
	{
		GameObject owner;
		internal void attach(GameObject go) { owner = go; name = go.name; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string t) { return owner.tag == t; }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type t) { return owner.GetComponent(t); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
		public Collider collider { get { return owner.collider; } }
		public AudioSource audio { get { return owner.audio; } }
		public Renderer renderer { get { return owner.renderer; } }
		public Animation animation { get { return owner.animation; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken, started;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (awoken && gameObject.activeInHierarchy && this is MonoBehaviour)
					((MonoBehaviour)this).invoke(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>The message named, public or not, on this type or the nearest base that has it.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			if (!methods.TryGetValue(key, out var m)) {
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name);
				methods[key] = m;
			}
			return m;
		}


		/// <summary>Calls a message by name; an IEnumerator result runs as a coroutine.</summary>
		internal object invoke(string name, object[] args = null)
		{
			var m = FindMethod(GetType(), name);
			if (m == null) return null;
			var ps = m.GetParameters();
			object[] call = ps.Length == 0 ? null : ps.Select((p, i) => args != null && i < args.Length ? args[i] : null).ToArray();
			object result;
			try { result = m.Invoke(this, call); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
			if (result is IEnumerator) StartCoroutine((IEnumerator)result);
			return result;
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = FindMethod(GetType(), methodName);
			if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Host.StartCoroutine(this, routine, methodName);
		}
		/// <summary>Stops only the coroutines this behaviour started under that name.</summary>
		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, methodName); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopAllCoroutines() { Host.StopCoroutines(this, null); }
		/// <summary>
		/// In this stub the delayed call is a coroutine, so StopAllCoroutines cancels it too, while
		/// in Unity only CancelInvoke does.
		/// </summary>
		public void Invoke(string methodName, float time) { StartCoroutine(Delayed(methodName, time)); }
		IEnumerator Delayed(string methodName, float time) { yield return new WaitForSeconds(time); invoke(methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitingOn;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}


	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// The setter keeps world position and rotation but leaves localScale as it was, so world
		/// scale changes under a scaled parent, while Unity also adjusts the scale to keep the
		/// world scale.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform == value) return;
				var p = position; var r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p; rotation = r;
			}
		}
		public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		/// <summary>
		/// This stub matches the name against direct children only, while Unity also takes a path
		/// such as "a/b" and walks down through it.
		/// </summary>
		public Transform Find(string n) { return children.FirstOrDefault(c => c.gameObject.name == n); }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		/// <summary>Rotates in local space.</summary>
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void Rotate(Vector3 e) { Rotate(e.x, e.y, e.z); }
		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(Vector3 v, Space space) { position += space == Space.World ? v : rotation * v; }
		public void Translate(float x, float y, float z, Space space) { Translate(new Vector3(x, y, z), space); }

		internal Component GetComponentInChildren(Type t)
		{
			if (!gameObject.activeInHierarchy) return null;
			return gameObject.GetComponent(t) ?? children.Select(c => c.GetComponentInChildren(t)).FirstOrDefault(c => c != null);
		}
		internal T[] CollectInChildren<T>()
		{
			var all = new List<T>();
			collect(all);
			return all.ToArray();
		}
		void collect<T>(List<T> all)
		{
			if (!gameObject.activeInHierarchy) return;
			all.AddRange(gameObject.components.Where(c => !c.destroyed).OfType<T>());
			foreach (var c in children) c.collect(all);
		}
	}

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type t) { m_Type0 = t; }
	}
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
