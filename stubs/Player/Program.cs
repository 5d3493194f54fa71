// The host: a console program standing in for the Unity editor and player. It runs the player loop over the
// game's classes and takes typed commands (or a command file); a scene's objects are made by commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Host
{
	// An object's members, its private serialized fields included; a static path ("Type.member") reaches public members only.
	static BindingFlags Flags(object target) => target is Type ? BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
	public string scenesDir;
	public TextWriter output = Console.Out;
	public float frameTime = 1f / 30f;
	static List<Assembly> assemblies;

	public Host(string scenesDir = null)
	{
		this.scenesDir = scenesDir;
		SceneManager.sceneLoaded += (scene, mode) => RunSceneFile(scene.name);
	}

	public static int Main(string[] args)
	{
		string dir = null; var files = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scenes" && i + 1 < args.Length) dir = args[++i];
			else files.Add(args[i]);
		}
		var host = new Host(dir);
		foreach (var f in files) host.RunFile(f);
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			host.Run(line);
		}
		return 0;
	}

	public void RunSceneFile(string scene)
	{
		if (scenesDir == null) return;
		var path = Path.Combine(scenesDir, scene + ".txt");
		if (File.Exists(path)) { output.WriteLine("# scene " + scene + ": " + path); RunFile(path); }
	}

	public void RunFile(string path)
	{
		foreach (var line in File.ReadAllLines(path)) Run(line);
	}

	// Runs one command; an error is printed and the next command runs.
	public void Run(string line)
	{
		var words = Split(line);
		if (words.Count == 0 || words[0].StartsWith("#")) return;
		try { Execute(words[0], words.Skip(1).ToList()); }
		catch (Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			output.WriteLine("error: " + line.Trim() + ": " + e.Message);
		}
	}

	void Execute(string cmd, List<string> a)
	{
		switch (cmd)
		{
			case "new": New(a[0], a.Skip(1)); break;
			case "add": { var go = FindObject(a[0]); foreach (var t in a.Skip(1)) AddFilled(go, ResolveType(t)); break; }
			case "set": Set(a[0], string.Join(" ", a.Skip(1))); break;
			case "call": { var r = Call(a[0], a.Skip(1).ToList()); if (r != null) output.WriteLine(a[0] + " -> " + Show(r)); break; }
			case "click": Click(a[0]); break;
			case "drag": Drag(a[0], new Vector2(Single(a[1]), Single(a[2]))); break;
			case "frames": Frames(int.Parse(a[0])); break;
			case "seconds": Frames(Math.Max(1, (int)Math.Ceiling(Single(a[0]) / frameTime - 1e-4))); break;
			case "print": output.WriteLine(a[0] + " = " + Show(Get(a[0]))); break;
			case "state": FindComponent<Animator>(a[0]).SetState(a[1]); break;
			case "touch": Touch(a); break;
			case "tilt": Input.acceleration = new Vector3(Single(a[0]), Single(a[1]), a.Count > 2 ? Single(a[2]) : 0f); break;
			case "echo": output.WriteLine(string.Join(" ", a)); break;
			case "run": RunFile(scenesDir != null && !File.Exists(a[0]) ? Path.Combine(scenesDir, a[0]) : a[0]); break;
			default: throw new Exception("unknown command " + cmd);
		}
	}

	// Frames run with a short pause each, so answers from the server and files arrive as they would in play.
	void Frames(int n)
	{
		for (int i = 0; i < n; i++) { PlayerLoop.RunFrame(frameTime); System.Threading.Thread.Sleep(1); }
	}

	// new NAME Type... : a GameObject (a path makes it a child) with components, set going as a scene would;
	// new NAME @prefab : an instance of that Resources prefab, named NAME.
	public GameObject New(string path, IEnumerable<string> types)
	{
		int slash = path.LastIndexOf('/');
		var prefab = types.Count() == 1 && types.First().StartsWith("@") ? types.First().Substring(1) : null;
		if (prefab != null)
		{
			var original = Resources.Load<GameObject>(prefab) ?? throw new Exception("no prefab " + prefab);
			var parent = slash < 0 ? null : FindObject(path.Substring(0, slash)).transform;
			var copy = parent == null ? Object.Instantiate(original) : Object.Instantiate(original, parent, false);
			copy.name = slash < 0 ? path : path.Substring(slash + 1);
			return copy;
		}
		var go = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
		go.SetActive(false);
		if (slash >= 0) go.transform.SetParent(FindObject(path.Substring(0, slash)).transform, false);
		foreach (var t in types) AddFilled(go, ResolveType(t));
		go.SetActive(true);
		return go;
	}

	// Adds a component and fills its null serialized object references with new objects of the field's type.
	Component AddFilled(GameObject go, Type type, int depth = 0)
	{
		var c = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
		if (c == null || type.Assembly == typeof(Object).Assembly) return c;
		// Unity leaves such references empty after AddComponent until the scene or code assigns
		// them. Here each empty one is filled so that components can run without a hand-built
		// scene.
		for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
				if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
				if ((Object)f.GetValue(c) != null) continue;
				f.SetValue(c, NewReference(go, f, depth));
			}
		return c;
	}

	Object NewReference(GameObject owner, FieldInfo f, int depth)
	{
		var type = f.FieldType;
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			if (depth > 1) return null;
			var child = new GameObject(f.Name);
			child.SetActive(false);
			child.transform.SetParent(owner.transform, false);
			Object r = child;
			if (type != typeof(GameObject)) r = AddFilled(child, type, depth + 1);
			child.SetActive(true);
			return r;
		}
		if (typeof(ScriptableObject).IsAssignableFrom(type)) return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
		return type.GetConstructor(Type.EmptyTypes) != null && !type.IsAbstract ? (Object)Activator.CreateInstance(type) : null;
	}

	void Click(string path)
	{
		// The click goes straight to onClick, and no raycast is made. A button covered by other UI
		// is still clicked here, where Unity's event system would hit the covering object instead.
		var b = FindComponent<UnityEngine.UI.Button>(path);
		if (!b.gameObject.activeInHierarchy || !b.interactable) throw new Exception(path + " is not interactable");
		output.WriteLine("click " + path);
		EventSystem.current?.SetSelectedGameObject(b.gameObject);
		b.onClick.Invoke();
	}

	// A finger dragged over the object by DELTA, as Unity's event system sends it: begin-drag, drag, end-drag, one event.
	void Drag(string path, Vector2 delta)
	{
		var go = FindObject(path);
		// Only handlers on this object itself get the events. Unity's event system would climb to
		// the parents for the first object that has a handler, and it would spread the drag over
		// several frames after a movement threshold.
		if (!go.activeInHierarchy || !go.GetComponents<IDragHandler>().Any(Enabled)) throw new Exception(path + " takes no drag");
		output.WriteLine("drag " + path + " " + Show(delta.x) + " " + Show(delta.y));
		var e = new PointerEventData(EventSystem.current) { position = (Vector2)go.transform.position + delta, delta = delta };
		foreach (var h in go.GetComponents<IBeginDragHandler>().Where(Enabled)) h.OnBeginDrag(e);
		foreach (var h in go.GetComponents<IDragHandler>().Where(Enabled)) h.OnDrag(e);
		foreach (var h in go.GetComponents<IEndDragHandler>().Where(Enabled)) h.OnEndDrag(e);
	}

	static bool Enabled(object handler) => handler is not Behaviour b || b.isActiveAndEnabled;

	void Touch(List<string> a)
	{
		// touch ID PHASE X Y | touch none
		if (a[0] == "none") { Input.SetTouches(); return; }
		var t = new UnityEngine.Touch { fingerId = int.Parse(a[0]), phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), a[1], true), position = new Vector2(Single(a[2]), Single(a[3])) };
		Input.SetTouches(t);
	}

	// Paths: "Obj/Child:Component.member.member" (a component's member), "Obj/Child.member" (the GameObject's),
	// "Type.member" (a static member, when no object has that name), "Obj/Child" or "Obj/Child:Component".
	public object Get(string path)
	{
		var (target, members) = Root(path);
		foreach (var m in members) target = GetMember(target, m);
		return target;
	}

	public void Set(string path, string text)
	{
		var (target, members) = Root(path);
		if (members.Count == 0) throw new Exception("nothing to set in " + path);
		SetChain(target, members, 0, text);
	}

	object SetChain(object target, List<string> members, int i, string text)
	{
		var name = members[i];
		if (i == members.Count - 1) { SetMember(target, name, text); return target; }
		var inner = GetMember(target, name);
		var after = SetChain(inner, members, i + 1, text);
		if (inner != null && inner.GetType().IsValueType) WriteMember(target, name, after);
		return target;
	}

	public object Call(string path, List<string> args)
	{
		var (target, members) = Root(path);
		if (members.Count == 0) throw new Exception("no method in " + path);
		for (int i = 0; i < members.Count - 1; i++) target = GetMember(target, members[i]);
		var name = members[members.Count - 1];
		var type = target as Type ?? target.GetType();
		var inst = target is Type ? null : target;
		var m = type.GetMethods(Flags(target)).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Count && x.GetParameters().All(p => CanParse(p.ParameterType)))
			?? type.GetMethods(Flags(target)).FirstOrDefault(x => x.Name == name && x.GetParameters().Count(p => !p.IsOptional) <= args.Count && x.GetParameters().Length >= args.Count)
			?? throw new Exception("no method " + name + " with " + args.Count + " arguments on " + type.Name);
		var ps = m.GetParameters();
		var values = ps.Select((p, i) => i < args.Count ? Parse(p.ParameterType, args[i]) : p.DefaultValue).ToArray();
		var r = m.Invoke(inst, values);
		if (r is IEnumerator e) { var mb = inst as MonoBehaviour ?? Runner(); mb.StartCoroutine(e); return null; }
		return r;
	}

	static MonoBehaviour runner;
	static MonoBehaviour Runner()
	{
		if (runner == null) { var go = new GameObject("HostRunner"); Object.DontDestroyOnLoad(go); runner = go.AddComponent<HostRunner>(); }
		return runner;
	}

	(object, List<string>) Root(string path)
	{
		int colon = path.IndexOf(':');
		if (colon >= 0)
		{
			var go = FindObject(path.Substring(0, colon));
			var rest = path.Substring(colon + 1).Split('.').ToList();
			var comp = go.GetComponent(ResolveType(rest[0])) ?? throw new Exception(path.Substring(0, colon) + " has no " + rest[0]);
			return (comp, rest.Skip(1).ToList());
		}
		var parts = path.Split('.').ToList();
		var obj = TryFindObject(parts[0]);
		if (obj != null) return (obj, parts.Skip(1).ToList());
		// A static member: the longest prefix that names a type.
		for (int n = parts.Count - 1; n >= 1; n--)
		{
			var t = TryResolveType(string.Join(".", parts.Take(n)));
			if (t != null) return (t, parts.Skip(n).ToList());
		}
		throw new Exception("no object or type " + parts[0]);
	}

	object GetMember(object target, string name)
	{
		if (target == null) throw new Exception("null before ." + name);
		var type = target as Type ?? target.GetType();
		var inst = target is Type ? null : target;
		if (int.TryParse(name, out int index) && target is IList list) return list[index];
		var f = type.GetField(name, Flags(target));
		if (f != null) return f.GetValue(inst);
		var p = type.GetProperty(name, Flags(target));
		if (p != null) return p.GetValue(inst);
		if (inst is GameObject go) { var t = TryResolveType(name); if (t != null) return go.GetComponent(t); }
		throw new Exception(type.Name + " has no member " + name);
	}

	void SetMember(object target, string name, string text)
	{
		var type = target as Type ?? target.GetType();
		var f = type.GetField(name, Flags(target));
		var p = f == null ? type.GetProperty(name, Flags(target)) : null;
		var mt = f?.FieldType ?? p?.PropertyType ?? throw new Exception(type.Name + " has no member " + name);
		WriteMember(target, name, Parse(mt, text));
	}

	void WriteMember(object target, string name, object value)
	{
		var type = target as Type ?? target.GetType();
		var inst = target is Type ? null : target;
		var f = type.GetField(name, Flags(target));
		if (f != null) f.SetValue(inst, value); else (type.GetProperty(name, Flags(target)).GetSetMethod(inst != null) ?? throw new Exception(name + " can't be set")).Invoke(inst, new[] { value });
	}

	static bool CanParse(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum || t == typeof(Vector3) || t == typeof(Vector2) || typeof(Object).IsAssignableFrom(t);

	public object Parse(Type t, string s)
	{
		if (s == "null") return null;
		if (t == typeof(string)) return s;
		if (t == typeof(bool)) return bool.Parse(s);
		if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
		if (t == typeof(float)) return Single(s);
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(LayerMask)) return (LayerMask)int.Parse(s, CultureInfo.InvariantCulture);
		if (t == typeof(Vector3)) { var v = s.Split(','); return new Vector3(Single(v[0]), Single(v[1]), Single(v[2])); }
		if (t == typeof(Vector2)) { var v = s.Split(','); return new Vector2(Single(v[0]), Single(v[1])); }
		if (t == typeof(Color)) { var v = s.Split(','); return new Color(Single(v[0]), Single(v[1]), Single(v[2]), v.Length > 3 ? Single(v[3]) : 1f); }
		if (typeof(Object).IsAssignableFrom(t))
		{
			if (s.StartsWith("@")) return Resources.Load(s.Substring(1), t);
			var go = FindObject(s);
			return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.GetComponent(t);
		}
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static float Single(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	public T FindComponent<T>(string path) where T : Component
	{
		var go = FindObject(path.Split(':')[0]);
		return go.GetComponent<T>() ?? throw new Exception(path + " has no " + typeof(T).Name);
	}

	public GameObject FindObject(string path) => TryFindObject(path) ?? throw new Exception("no object " + path);

	// Finds an object by its path from a root, active or not, in the scene (not prefabs).
	public GameObject TryFindObject(string path)
	{
		var names = path.Trim('/').Split('/');
		foreach (var root in Object.All<Transform>().Where(t => t.parent == null && t.name == names[0]))
		{
			var t = names.Length == 1 ? root : root.Find(string.Join("/", names.Skip(1)));
			if (t != null) return t.gameObject;
		}
		return null;
	}

	public static Type ResolveType(string name) => TryResolveType(name) ?? throw new Exception("no type " + name);

	public static Type TryResolveType(string name)
	{
		assemblies ??= new[] { "Game", "UnityEngine", "Photon" }.Select(n => { try { return Assembly.Load(n); } catch { return null; } }).Where(x => x != null).ToList();
		foreach (var asm in assemblies)
		{
			var t = asm.GetType(name) ?? asm.GetTypes().FirstOrDefault(x => x.Name == name && x.DeclaringType == null && (x.Namespace == null || x.Namespace.StartsWith("UnityEngine") || x.Namespace == "Project.Networking"));
			if (t != null) return t;
		}
		return null;
	}

	public static string Show(object o)
	{
		if (o == null || o is Object u && u == null) return "null";
		if (o is string s) return s;
		if (o is Object obj) return obj.name + " (" + o.GetType().Name + ")";
		if (o is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
		if (o is float f) return f.ToString(CultureInfo.InvariantCulture);
		return o.ToString();
	}

	static List<string> Split(string line)
	{
		var words = new List<string>(); var cur = ""; bool quoted = false, any = false;
		foreach (var ch in line)
		{
			if (ch == '"') { quoted = !quoted; any = true; }
			else if (char.IsWhiteSpace(ch) && !quoted) { if (any) words.Add(cur); cur = ""; any = false; }
			else { cur += ch; any = true; }
		}
		if (any) words.Add(cur);
		return words;
	}
}

public class HostRunner : MonoBehaviour { }
