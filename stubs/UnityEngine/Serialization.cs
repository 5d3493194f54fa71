// Stand-in for Unity's serializer: field rules and defaults, Instantiate cloning, JsonUtility and the JSON asset format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Serialization
	{
		/// <summary>
		/// Nesting of plain classes stops at this depth, which is shallower than the limit of 10
		/// that Unity's serializer applies.
		/// </summary>
		const int MaxDepth = 7;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly Engine = typeof(Object).Assembly;
		static readonly Type[] Bookkeeping = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Deep = new Dictionary<Type, bool>();

		// User types: Unity's rules (public or [SerializeField], not [NonSerialized]/static/const/readonly, serializable type).
		// Engine types: every such instance field, private ones too.
		internal static FieldInfo[] Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out var found)) return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				if (Bookkeeping.Contains(t)) continue;
				bool engine = t.Assembly == Engine;
				foreach (var f in t.GetFields(Declared))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (Serializable(f.FieldType, false)) list.Add(f);
				}
			}
			return s_Fields[type] = list.ToArray();
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

		static bool Serializable(Type t, bool inList)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || IsList(t)) return !inList && (!t.IsArray || t.GetArrayRank() == 1) && Serializable(Element(t), true);
			// Generic types other than List are refused here, while Unity also serializes fields
			// whose type is a [Serializable] generic class.
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsValueType && t.Assembly == Engine || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !IsList(t) && !typeof(Object).IsAssignableFrom(t);

		internal static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		// What a null serialized field becomes: "", an empty List/array, a new [Serializable] instance; object references stay null.
		static object DefaultValue(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (IsPlainClass(t) && depth < MaxDepth) { var o = New(t); ApplyDefaults(o, depth + 1); return o; }
			return null;
		}

		internal static void ApplyDefaults(object obj, int depth = 0)
		{
			foreach (var f in Fields(obj.GetType()))
			{
				var v = f.GetValue(obj);
				if (v == null) { v = DefaultValue(f.FieldType, depth); if (v != null) f.SetValue(obj, v); }
				else if (IsPlainClass(f.FieldType) && depth < MaxDepth) ApplyDefaults(v, depth + 1);
			}
		}

		// ---- Instantiate

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (original is GameObject || original is Component)
			{
				var src = original as GameObject ?? ((Component)original).gameObject;
				GameObject root;
				GameObject.s_CreateInLimbo = true;
				try { root = CopyTree(src, map); }
				finally { GameObject.s_CreateInLimbo = false; }
				foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
				root.name = src.name + "(Clone)";
				var t = root.transform;
				if (parent == null) { t.m_LocalPosition = src.transform.position; t.m_LocalRotation = src.transform.rotation; }
				else
				{
					t.m_Parent = parent; parent.m_Children.Add(t);
					if (worldStays && !pos.HasValue) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
				}
				if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
				root.GoLive();
				root.RefreshTree();
				return map[original];
			}
			var copy = (Object)New(original.GetType());
			CopyFields(original, copy, map, 0);
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject so) so.Wake();
			return copy;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			g.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = g;
			var st = src.transform;
			if (st.GetType() != typeof(Transform)) g.AddComponent(st.GetType());
			var gt = g.transform;
			gt.m_LocalPosition = st.m_LocalPosition; gt.m_LocalRotation = st.m_LocalRotation; gt.m_LocalScale = st.m_LocalScale;
			map[st] = gt;
			foreach (var c in src.m_Components.Skip(1)) map[c] = g.AddInternal((Component)New(c.GetType()));
			foreach (var ch in st.m_Children)
			{
				var cg = CopyTree(ch.m_GameObject, map);
				cg.transform.m_Parent = gt; gt.m_Children.Add(cg.transform);
			}
			return g;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return DefaultValue(type, depth);
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is string) return v;
			if (type.IsValueType || v.GetType().IsValueType)
			{
				if (!NeedsDeep(v.GetType()) || depth >= MaxDepth) return v;
				CopyFields(v, v, map, depth + 1);
				return v;
			}
			if (v is Array arr)
			{
				var et = arr.GetType().GetElementType();
				var na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
				return na;
			}
			if (v is IList list && IsList(v.GetType()))
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var item in list) nl.Add(CopyValue(item, Element(v.GetType()), map, depth + 1));
				return nl;
			}
			if (depth >= MaxDepth) return null;
			var copy = New(v.GetType());
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// A struct needs a field-by-field copy only when it holds references (lists, arrays, objects).
		static bool NeedsDeep(Type t)
		{
			if (s_Deep.TryGetValue(t, out bool deep)) return deep;
			s_Deep[t] = false;
			deep = Fields(t).Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || NeedsDeep(f.FieldType)));
			return s_Deep[t] = deep;
		}

		// ---- JSON

		internal static string Write(object obj, bool pretty)
		{
			using var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = pretty, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(obj.GetType())) { w.WritePropertyName(f.Name); WriteValue(w, f.GetValue(obj), f.FieldType, depth); }
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				w.WriteStartObject(); w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0); w.WriteEndObject();
				return;
			}
			v ??= DefaultValue(type, depth);
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); break;
				case float f: if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture)); break;
				case double d: if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)); break;
				case ulong u: w.WriteNumberValue(u); break;
				case IList list:
					w.WriteStartArray();
					foreach (var item in list) WriteValue(w, item, Element(type.IsArray || IsList(type) ? type : v.GetType()), depth + 1);
					w.WriteEndArray();
					break;
				default:
					if (v.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
					else if (depth < MaxDepth) WriteObject(w, v, depth + 1);
					else w.WriteNullValue();
					break;
			}
		}

		internal class ReadContext
		{
			public Func<string, Type, Object> resolveRef;
			public GameObject root;
		}

		internal static JsonDocument Parse(string json) =>
			JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });

		// Sets the members named in a JSON object: serialized fields; for assets (ctx given) also public properties.
		internal static void ReadMembers(JsonElement e, object target, ReadContext ctx, int depth)
		{
			var type = target.GetType();
			var fields = Fields(type);
			foreach (var p in e.EnumerateObject())
			{
				if (p.Name.StartsWith("$")) continue;
				var f = fields.FirstOrDefault(x => x.Name == p.Name);
				if (f != null) { f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target), ctx, depth)); continue; }
				if (ctx == null) continue;
				var prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite) prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(target) : null, ctx, depth));
				else Debug.LogWarning("Asset: " + type.Name + " has no member " + p.Name);
			}
		}

		static object ReadValue(JsonElement v, Type type, object existing, ReadContext ctx, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (ctx == null) return existing;
				if (v.ValueKind == JsonValueKind.String)
				{
					string s = v.GetString();
					if (s.StartsWith("@")) return ctx.resolveRef?.Invoke(s.Substring(1), type);
					if (s.StartsWith("#")) return Local(ctx, s.Substring(1), type);
				}
				return v.ValueKind == JsonValueKind.Object ? AssetFormat.ReadAsset(v, type, ctx.resolveRef) : null;
			}
			if (v.ValueKind == JsonValueKind.Null) return DefaultValue(type, depth);
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive)
			{
				if (type == typeof(long)) return v.GetInt64();
				if (type == typeof(ulong)) return v.GetUInt64();
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
				return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray || IsList(type))
			{
				var et = Element(type);
				var items = v.ValueKind == JsonValueKind.Array ? v.EnumerateArray().Select(x => ReadValue(x, et, null, ctx, depth + 1)).ToList() : new List<object>();
				var list = type.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++) { if (type.IsArray) list[i] = items[i]; else list.Add(items[i]); }
				return list;
			}
			if (type.IsValueType && v.ValueKind == JsonValueKind.Array)
			{
				object box = existing ?? Activator.CreateInstance(type);
				var fs = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
				int i = 0;
				foreach (var x in v.EnumerateArray()) { if (i < fs.Length) fs[i].SetValue(box, ReadValue(x, fs[i].FieldType, null, ctx, depth + 1)); i++; }
				return box;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object target = existing ?? (type.IsValueType ? Activator.CreateInstance(type) : DefaultValue(type, depth));
				if (target == null) return null;
				ReadMembers(v, target, ctx, depth + 1);
				return target;
			}
			var conv = type.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsPrimitive);
			if (conv != null) return conv.Invoke(null, new[] { ReadValue(v, conv.GetParameters()[0].ParameterType, null, ctx, depth) });
			return existing;
		}

		// "#" is the prefab's root, "#A/B" a path from it; a component-typed field takes that object's component.
		static Object Local(ReadContext ctx, string path, Type type)
		{
			var t = ctx.root == null ? null : path == "" ? ctx.root.transform : ctx.root.transform.Find(path);
			if (t == null) { Debug.LogWarning("Asset: no object #" + path); return null; }
			if (typeof(Component).IsAssignableFrom(type)) return t.gameObject.GetComponent(type);
			return t.gameObject;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		// Global and UnityEngine types by simple name, others by full name, across loaded assemblies.
		internal static Type FindType(string name)
		{
			if (s_Types.TryGetValue(name, out var t)) return t;
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
				?? asms.Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
					.FirstOrDefault(x => x.Name == name && !x.IsNested && (x.Namespace == null || x.Namespace.StartsWith("UnityEngine")));
			if (t != null) s_Types[name] = t;
			return t;
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : Serialization.Write(obj, prettyPrint);

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using var doc = Serialization.Parse(json);
			Serialization.ReadMembers(doc.RootElement, objectToOverwrite, null, 0);
		}
	}

	// The plain JSON asset format (Resources and the AssetBundles replacement): a ScriptableObject or other asset is
	// {"$type":"T", field: value…}; a prefab is {"name","tag","layer","active","components":[{"$type":…}],"children":[…]}.
	// "@path" names another asset (through resolveRef), "#A/B" an object of the same prefab ("#" its root).
	public static class AssetFormat
	{
		public static Object Read(string json, Type expected, Func<string, Type, Object> resolveRef)
		{
			using var doc = Serialization.Parse(json);
			return ReadAsset(doc.RootElement, expected, resolveRef);
		}

		internal static Object ReadAsset(JsonElement e, Type expected, Func<string, Type, Object> resolveRef)
		{
			Type type = e.TryGetProperty("$type", out var tp) ? Serialization.FindType(tp.GetString()) : null;
			if (type == typeof(GameObject) || type == null && (e.TryGetProperty("components", out _) || e.TryGetProperty("children", out _)
				|| expected == typeof(GameObject) || expected != null && typeof(Component).IsAssignableFrom(expected)))
				return ReadPrefab(e, resolveRef);
			type ??= expected;
			if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogWarning("Asset: unknown type " + (tp.ValueKind == JsonValueKind.String ? tp.GetString() : expected?.Name));
				return null;
			}
			var obj = (Object)Serialization.New(type);
			if (obj is ScriptableObject) Serialization.ApplyDefaults(obj);
			Serialization.ReadMembers(e, obj, new Serialization.ReadContext { resolveRef = resolveRef }, 0);
			if (obj is ScriptableObject so) so.Wake();
			return obj;
		}

		static GameObject ReadPrefab(JsonElement e, Func<string, Type, Object> resolveRef)
		{
			var pending = new List<(Component, JsonElement)>();
			GameObject root;
			GameObject.s_CreateInLimbo = true;
			try { root = Build(e, null, pending); }
			finally { GameObject.s_CreateInLimbo = false; }
			var ctx = new Serialization.ReadContext { resolveRef = resolveRef, root = root };
			foreach (var (c, je) in pending) Serialization.ReadMembers(je, c, ctx, 0);
			return root;
		}

		static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> pending)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "");
			if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
			if (e.TryGetProperty("active", out var active)) go.m_ActiveSelf = active.GetBoolean();
			if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
			var claimed = new HashSet<Component>();
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					string tn = ce.TryGetProperty("$type", out var t) ? t.GetString() : null;
					var type = tn == null ? null : Serialization.FindType(tn);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("Asset: unknown component " + tn); continue; }
					if (typeof(Transform).IsAssignableFrom(type) && go.transform.GetType() != type) go.AddComponent(type);
					var c = go.m_Components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
					claimed.Add(c);
					pending.Add((c, ce));
				}
			if (e.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) Build(ch, go.transform, pending);
			return go;
		}
	}
}
