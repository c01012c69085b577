// The host's part: builds a scene's objects by name, steps frames, takes input from standard
// input and prints what happens (the game's Debug output and the answers to the commands).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// Both cultures are made invariant so float parsing, "F2" output and numbers in object
		// names use a dot on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.Reset();
		Host.SceneBuilder = Scenes.Build;
		// With no argument the game starts at "Title"; the builder is set before the first load.
		Host.LoadScene(args.Length > 0 ? args[0] : "Title");
		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			// Blank lines and lines starting with # are skipped without an echo; the loop ends at
			// end of input or quit.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			try {
				if (!Commands.Run(line)) break;
			}
			catch (Exception e) {
				// One failing command prints one line and the loop goes on; the
				// TargetInvocationException that reflection wraps around a called method's
				// exception is unwrapped to show the cause.
				Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString().Split('\n')[0]);
			}
		}
		return 0;
	}
}

/// <summary>The example's commands; tests drive the game through them too.</summary>
public static class Commands
{
	/// <summary>
	/// `frames 30` advances one second.
	/// </summary>
	public const float FrameTime = 1f / 30f;

	public static bool Run(string line)
	{
		var w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0]) {
		case "frames": Host.Step(int.Parse(w[1]), FrameTime); break;
		case "swipe": Swipe(F(w[1]), F(w[2]), F(w[3]), F(w[4]), w.Length > 5 ? int.Parse(w[5]) : 0); break;
		// The last word is nth only when two or more words follow tap and it is an integer: `tap
		// Play 2` taps the second "Play", `tap 2` looks for "2".
		case "tap": int nth; if (w.Length > 2 && int.TryParse(w.Last(), out nth)) Tap(string.Join(" ", w.Skip(1).Take(w.Length - 2)), nth); else Tap(string.Join(" ", w.Skip(1))); break;
		// Any word other than "down" releases the key; one frame is stepped so the game sees the
		// change.
		case "key": Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), w[2] == "down"); Host.Step(1, FrameTime); break;
		case "tilt": Host.SetTilt(F(w[1])); Host.Step(1, FrameTime); break;
		case "ui": foreach (var l in UI.Describe()) Console.WriteLine("  " + l); break;
		case "objects": foreach (var g in Host.Scene) Console.WriteLine("  " + Describe(g)); break;
		case "player": Console.WriteLine("  " + PlayerLine()); break;
		case "call": Console.WriteLine("  = " + Show(Call(w[1], w[2], w.Skip(3).ToArray()))); break;
		case "quit": return false;
		default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static Touch T(Vector2 at, Vector2 delta, TouchPhase phase)
	{
		return new Touch { fingerId = 0, position = at, deltaPosition = delta, phase = phase, deltaTime = FrameTime };
	}

	/// <summary>One finger down at (x1, y1), moved to (x2, y2) over three frames, held, lifted; pixels from the bottom-left.</summary>
	public static void Swipe(float x1, float y1, float x2, float y2, int hold = 0)
	{
		Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2), last = a;
		// Began, then three Moved frames at a third, two thirds and the end: from (100, 200) to
		// (400, 200) gives x 200, 300, 400, each with delta 100; a swipe takes 5 frames plus hold.
		Host.SetTouches(T(a, Vector2.zero, TouchPhase.Began)); Host.Step(1, FrameTime);
		for (int i = 1; i <= 3; i++) {
			var at = a + (b - a) * (i / 3f);
			Host.SetTouches(T(at, at - last, TouchPhase.Moved)); Host.Step(1, FrameTime);
			last = at;
		}
		for (int i = 0; i < hold; i++) { Host.SetTouches(T(b, Vector2.zero, TouchPhase.Stationary)); Host.Step(1, FrameTime); }
		Host.SetTouches(T(b, Vector2.zero, TouchPhase.Ended)); Host.Step(1, FrameTime);
		Host.SetTouches();
	}

	/// <summary>A touch down and up on the centre of the nth visible button, sprite or text on screen that shows NAME.</summary>
	public static void Tap(string name, int nth = 1)
	{
		var frame = UI.Find(name, nth);
		if (frame == null) { Console.WriteLine("  nothing visible shows " + name); return; }
		var f = frame.Value;
		// The frame's y is flipped against Screen.height for a touch measured from the bottom: on
		// a 640-high screen a frame at y 100, 40 high, is touched at y 520.
		var at = new Vector2(f.x + f.width / 2f, Screen.height - (f.y + f.height / 2f));
		Host.SetTouches(T(at, Vector2.zero, TouchPhase.Began)); Host.Step(1, FrameTime);
		Host.SetTouches(T(at, Vector2.zero, TouchPhase.Ended)); Host.Step(1, FrameTime);
		Host.SetTouches();
	}

	static string Describe(GameObject g)
	{
		var p = g.transform.position;
		// GetComponentsInChildren also returns the children's components, so the filter keeps g's
		// own; Transform is left out.
		return string.Format("{0} [{1}] at ({2:F2}, {3:F2}){4}: {5}", g.name, g.tag, p.x, p.y, g.activeInHierarchy ? "" : " inactive",
			string.Join(", ", g.GetComponentsInChildren<Component>().Where(c => c.gameObject == g && !(c is Transform)).Select(c => c.GetType().Name)));
	}

	/// <summary>The Player's position and whichever of Status, State, Facing and Health its scripts have.</summary>
	public static string PlayerLine()
	{
		var player = GameObject.FindWithTag("Player");
		if (player == null) return "no player";
		var p = player.transform.position;
		var parts = new System.Collections.Generic.List<string> { string.Format("at ({0:F2}, {1:F2})", p.x, p.y) };
		// Only public readable instance properties on the player's own scripts count, in component
		// order, then in the order of these five names.
		foreach (var c in player.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == player))
			foreach (var name in new[] { "Status", "State", "Facing", "Health", "Vulnerable" }) {
				var prop = c.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (prop != null && prop.CanRead) parts.Add(name + " " + prop.GetValue(c));
			}
		return string.Join(", ", parts);
	}

	static Type FindType(string name)
	{
		// The first type, in these assemblies' order, whose full or simple name matches wins.
		return new[] { typeof(GameProgress).Assembly, typeof(Host).Assembly, typeof(Commands).Assembly }
			.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == name || t.Name == name) ?? throw new ArgumentException("no type " + name);
	}

	/// <summary>Members that store a purchase: only the game's own paths (shop, gates, end screens, through PurchaseUtil) store one.</summary>
	static readonly string[] storesPurchase = { "GameProgress.AddPurchase", "GameProgress.PurchaseTomePage" };

	/// <summary>A public static member of TYPE, or a public member of its first active component: a method is called, a property or field set (or read without a value).</summary>
	public static object Call(string typeName, string member, string[] args)
	{
		var type = FindType(typeName);
		if (storesPurchase.Contains(type.Name + "." + member))
			throw new ArgumentException("call stores no purchase: " + type.Name + "." + member + " is left to the game's own paths");
		var flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
		var members = type.GetMember(member, flags);
		if (members.Length == 0) throw new ArgumentException("no member " + typeName + "." + member);
		// Whether the member is static is judged from the first one found; for a property, from
		// its first accessor.
		bool isStatic = members[0] is MethodInfo ? ((MethodInfo)members[0]).IsStatic : members[0] is FieldInfo ? ((FieldInfo)members[0]).IsStatic : ((PropertyInfo)members[0]).GetAccessors()[0].IsStatic;
		object target = null;
		if (!isStatic) {
			target = typeof(Component).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectOfType(type) : type.GetProperty("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
			// The Unity bool test also catches a destroyed object that is not a null reference.
			if (target == null || (target is UnityEngine.Object && !(UnityEngine.Object)target)) throw new ArgumentException("no active " + typeName);
		}
		// An overload with exactly as many parameters as arguments wins; otherwise one whose
		// missing trailing parameters are optional, their defaults filled in below.
		var method = members.OfType<MethodInfo>().FirstOrDefault(m => m.GetParameters().Length == args.Length)
			?? members.OfType<MethodInfo>().FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length);
		if (method != null) {
			var ps = method.GetParameters();
			var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			var result = method.Invoke(target, values);
			// A returned IEnumerator is started as a coroutine on the instance so it runs; static
			// calls have no instance to start it on.
			if (result is System.Collections.IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((System.Collections.IEnumerator)result);
			return result;
		}
		var field = members.OfType<FieldInfo>().FirstOrDefault();
		if (field != null) {
			// Written first and then read back, so the answer shows the value now held.
			if (args.Length > 0) field.SetValue(target, Convert(args[0], field.FieldType));
			return field.GetValue(target);
		}
		var prop = members.OfType<PropertyInfo>().First();
		if (args.Length > 0) prop.SetValue(target, Convert(args[0], prop.PropertyType));
		return prop.CanRead ? prop.GetValue(target) : null;
	}

	static object Convert(string s, Type t)
	{
		// "null" gives null only for reference types; for a value type it reaches ChangeType.
		if (s == "null" && !t.IsValueType) return null;
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		// Vectors are written x,y or x,y,z with no spaces, as the command is split on spaces; z
		// defaults to 0.
		if (t == typeof(Vector2)) { var p = s.Split(','); return new Vector2(F(p[0]), F(p[1])); }
		if (t == typeof(Vector3)) { var p = s.Split(','); return new Vector3(F(p[0]), F(p[1]), p.Length > 2 ? F(p[2]) : 0f); }
		if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return s == "null" ? null : (object)GameObject.Find(s);
		return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static string Show(object o)
	{
		if (o == null) return "null";
		// Strings are tested before IEnumerable, which string implements, so "ab" shows quoted
		// rather than as [a, b]; nested collections are shown recursively.
		if (o is string) return "\"" + o + "\"";
		if (o is System.Collections.IEnumerable) return "[" + string.Join(", ", ((System.Collections.IEnumerable)o).Cast<object>().Select(Show)) + "]";
		return o.ToString();
	}
}
