// Not part of Unity: the small host that drives the engine stand-in. It builds scenes through a
// registered builder, steps frames (Start, triggers, Update, coroutines, LateUpdate, end-of-frame
// destroys and scene loads) and takes touches, keys and tilt from the example or a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<Coroutine, float> wakeAt = new Dictionary<Coroutine, float>();
		static readonly List<(Object target, float at)> doomed = new List<(Object, float)>();
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static List<Component> deferred;
		static string pendingScene;
		static readonly List<Action> later = new List<Action>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> lastHeld = new HashSet<KeyCode>();

		/// <summary>Makes the named scene's objects; set by the example or a test.</summary>
		public static Action<string> SceneBuilder;

		/// <summary>Clears everything, DontDestroyOnLoad objects too, and the clocks, input and prefs.</summary>
		public static void Reset()
		{
			foreach (var go in Objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
			Objects.Clear(); coroutines.Clear(); wakeAt.Clear(); doomed.Clear(); contacts.Clear();
			touches.Clear(); held.Clear(); lastHeld.Clear(); down.Clear(); up.Clear();
			pendingScene = null; deferred = null; later.Clear(); Application.quitRequested = false;
			Time.Reset(); Input.acceleration = Vector3.zero;
			Application.loadedLevelName = ""; Application.platform = RuntimePlatform.Android;
			PlayerPrefs.DeleteAll();
			Screen.Reset();
			Random.InitState(1);
		}

		/// <summary>Clears the scene but for DontDestroyOnLoad objects, then builds the named one.</summary>
		public static void LoadScene(string name)
		{
			pendingScene = null;
			foreach (var go in Objects.ToList()) if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
			contacts.Clear();
			Application.loadedLevelName = name;
			Debug.Log("[scene] " + name);
			Build(() => { if (SceneBuilder != null) SceneBuilder(name); });
		}

		/// <summary>Runs a builder as a scene load does: every object it makes gets Awake after all are made.</summary>
		public static void Build(Action make)
		{
			var outer = deferred;
			deferred = new List<Component>();
			try { make(); }
			finally {
				var made = deferred;
				deferred = outer;
				foreach (var c in made) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
			}
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Runs the action at the start of the next frame; the service stand-ins answer this way.</summary>
		public static void NextFrame(Action a) { later.Add(a); }

		public static IEnumerable<GameObject> Scene { get { return Objects.Where(g => !g.destroyed).ToList(); } }

		public static void SetTouches(params Touch[] t) { touches.Clear(); touches.AddRange(t); }
		public static void SetKey(KeyCode key, bool isDown) { if (isDown) held.Add(key); else held.Remove(key); }
		public static void SetTilt(float x) { Input.acceleration = new Vector3(x, Input.acceleration.y, Input.acceleration.z); }

		/// <summary>Runs n frames of dt seconds each.</summary>
		public static void Step(int n = 1, float dt = 1f / 30f) { for (int i = 0; i < n; i++) Frame(dt); }

		/// <summary>
		/// Triggers and particle hits are checked once per call here, before Update, not in Unity's
		/// fixed-timestep physics steps that can run zero or several times a frame, so how often
		/// they fire follows the frame count rather than dt.
		/// </summary>
		static void Frame(float dt)
		{
			Time.Advance(dt);
			down.Clear(); up.Clear();
			down.UnionWith(held.Except(lastHeld)); up.UnionWith(lastHeld.Except(held));
			lastHeld.Clear(); lastHeld.UnionWith(held);

			var due = later.ToList();
			later.Clear();
			foreach (var a in due) a();
			StartPending();
			Triggers();
			ParticleCollisions();
			foreach (var b in Live()) if (b.started && b.enabled) b.invoke("Update");
			foreach (var a in Objects.ToList()) if (a.activeInHierarchy) a.GetComponent<Animation>()?.Tick();
			RunCoroutines();
			foreach (var b in Live()) if (b.started && b.enabled) b.invoke("LateUpdate");
			EndOfFrame();
		}

		static List<MonoBehaviour> Live()
		{
			return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed && b.awoken).ToList();
		}

		static void StartPending()
		{
			for (bool again = true; again;) {
				again = false;
				foreach (var b in Live()) {
					if (b.started || !b.enabled || b.destroyed || !b.gameObject.activeInHierarchy) continue;
					b.started = true;
					b.invoke("Start");
					again = true;
				}
			}
		}

		static void EndOfFrame()
		{
			foreach (var d in doomed.ToList()) {
				if (d.at > Time.time) continue;
				doomed.Remove(d);
				DestroyNow(d.target);
			}
			if (pendingScene != null) LoadScene(pendingScene);
		}

		internal static void Register(GameObject go) { Objects.Add(go); }

		internal static void Awaken(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.awoken) return;
			if (deferred != null) { if (!deferred.Contains(c)) deferred.Add(c); return; }
			b.awoken = true;
			if (!(b is MonoBehaviour)) return;
			var m = (MonoBehaviour)b;
			m.invoke("Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) m.invoke("OnEnable");
		}

		internal static void Activated(GameObject go)
		{
			foreach (var c in go.GetComponentsInChildren<Component>()) {
				var b = c as Behaviour;
				if (b == null) continue;
				if (!b.awoken) Awaken(b);
				else if (b.enabled && b is MonoBehaviour) ((MonoBehaviour)b).invoke("OnEnable");
			}
		}

		internal static void Deactivated(GameObject go)
		{
			var all = new List<MonoBehaviour>();
			Walk(go.transform, t => all.AddRange(t.gameObject.components.OfType<MonoBehaviour>()));
			foreach (var b in all) {
				StopCoroutines(b, null);
				if (b.awoken && b.enabled) b.invoke("OnDisable");
			}
		}

		static void Walk(Transform t, Action<Transform> f) { f(t); foreach (var c in t.children.ToList()) Walk(c, f); }

		internal static void QueueDestroy(Object o, float delay) { doomed.Add((o, Time.time + delay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var go = o as GameObject;
			if (go == null) {
				var c = (Component)o;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Kill(c);
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
			foreach (var c in go.components.ToList()) Kill(c);
			go.destroyed = true;
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			Objects.Remove(go);
		}

		static void Kill(Component c)
		{
			var m = c as MonoBehaviour;
			if (m != null && m.awoken) {
				if (m.enabled && m.gameObject.activeInHierarchy) m.invoke("OnDisable");
				m.invoke("OnDestroy");
			}
			if (m != null) StopCoroutines(m, null);
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			if (co.done) return;
			if (!co.routine.MoveNext()) { co.done = true; coroutines.Remove(co); return; }
			var cur = co.routine.Current;
			if (cur is IEnumerator) cur = StartCoroutine(co.owner, (IEnumerator)cur, null);
			co.waitingOn = cur;
			var wait = cur as WaitForSeconds;
			if (wait != null) wakeAt[co] = Time.time + wait.seconds;
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToList()) {
				if (co.done || co.owner.destroyed) { co.done = true; coroutines.Remove(co); continue; }
				var w = co.waitingOn;
				bool ready = w is WaitForSeconds ? Time.time >= wakeAt[co]
					: w is Coroutine ? ((Coroutine)w).done
					: true;
				if (ready) { wakeAt.Remove(co); Advance(co); }
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (var co in coroutines.Where(c => c.owner == (object)owner && (name == null || c.methodName == name)).ToList()) {
				co.done = true;
				coroutines.Remove(co);
			}
		}

		/// <summary>
		/// No collider here has to be a trigger: any enabled overlapping pair on different objects
		/// with a rigidbody on either side gets the OnTrigger messages, whereas Unity sends them
		/// only when at least one of the two colliders is a trigger.
		/// </summary>
		static void Triggers()
		{
			var colliders = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !c.destroyed).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null)) continue;
					if (Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (!a.Touches(b)) continue;
					var pair = contacts.Contains((b, a)) ? (b, a) : (a, b);
					now.Add(pair);
				}
			foreach (var pair in now.ToList()) Send(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			// Exits are decided for the whole step first, so a collider that an earlier exit
			// message turns off still reports its own exit.
			var exits = contacts.Except(now).Where(p => p.Item1.enabled && p.Item2.enabled && !p.Item1.destroyed && !p.Item2.destroyed
				&& p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy).ToList();
			foreach (var pair in exits) Send(pair, "OnTriggerExit", false);
			contacts.Clear();
			contacts.UnionWith(now.Where(p => !p.Item1.destroyed && !p.Item2.destroyed));
		}

		/// <summary>
		/// No particles are simulated: a collider counts as hit whenever its bounds overlap, on x
		/// and y only, a collisionArea box centred on the system, and the message repeats on every
		/// frame of overlap, whereas Unity sends it for particles that actually strike a collider.
		/// </summary>
		static void ParticleCollisions()
		{
			foreach (var ps in Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<ParticleSystem>()).ToList()) {
				if (!ps.isPlaying || !ps.sendCollisionMessages || ps.destroyed) continue;
				var area = new Bounds(ps.transform.position, ps.collisionArea);
				foreach (var c in Objects.Where(g => g.activeInHierarchy && g != ps.gameObject).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList()) {
					var b = c.bounds;
					if (b.min.x >= area.max.x || b.max.x <= area.min.x || b.min.y >= area.max.y || b.max.y <= area.min.y) continue;
					foreach (var m in ps.gameObject.components.OfType<MonoBehaviour>().ToList())
						if (!m.destroyed && m.awoken) m.invoke("OnParticleCollision", new object[] { c.gameObject });
				}
			}
		}

		static void Send((Collider, Collider) pair, string message, bool onlyEnabled = true)
		{
			var (a, b) = pair;
			if (a.destroyed || b.destroyed || (onlyEnabled && (!a.enabled || !b.enabled))) return;
			foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!m.destroyed && m.awoken) m.invoke(message, new object[] { b });
			if (a.destroyed || b.destroyed || (onlyEnabled && (!a.enabled || !b.enabled))) return;
			foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (!m.destroyed && m.awoken) m.invoke(message, new object[] { a });
		}
	}
}
