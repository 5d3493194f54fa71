// Stand-in for Unity's Resources, TextAsset, Application, Debug and PlayerPrefs (assets are JSON or text files under Assets/Resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly HashSet<string> s_Loading = new HashSet<string>();
		static readonly string[] TextExtensions = { ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml" };

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			if (s_Cache.TryGetValue(path, out var asset) && asset != null) return Pick(asset, type);
			if (s_Cache.TryGetValue(path + "|" + type.FullName, out asset) && asset != null) return asset;
			string file = Path.Combine(Application.dataPath, "Resources", path);
			// A .json file is parsed as a serialized asset rather than as text, unlike Unity,
			// which loads a .json file under Resources as a TextAsset.
			if (File.Exists(file + ".json") && s_Loading.Add(path))
			{
				try { asset = AssetFormat.Read(File.ReadAllText(file + ".json"), type == typeof(Object) ? null : type, Load); }
				finally { s_Loading.Remove(path); }
			}
			else if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string text = Array.Find(TextExtensions, x => File.Exists(file + x));
				if (text != null) asset = new TextAsset(File.ReadAllBytes(file + text));
			}
			if (asset != null)
			{
				if (asset.name == "") asset.name = Path.GetFileName(path);
				s_Cache[path] = asset;
				return Pick(asset, type);
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset) || type.IsAbstract)
			{
				Debug.LogWarning("Resources.Load: no asset at " + path);
				return null;
			}
			// A missing asset of a concrete type outside the kinds above yields a new instance,
			// cached under the path and type name, unlike Unity, which returns null.
			asset = (Object)Serialization.New(type);
			asset.name = Path.GetFileName(path);
			return s_Cache[path + "|" + type.FullName] = asset;
		}

		static Object Pick(Object asset, Type type) =>
			type.IsInstanceOfType(asset) ? asset : asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;

		public static ResourceRequest LoadAsync(string path)
		{
			// The asset loads at once and the request is already done on return, unlike Unity,
			// which completes the request on a later frame.
			var r = new ResourceRequest { m_Asset = Load(path) };
			r.Complete();
			return r;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing and is done at once, unlike Unity, which unloads unreferenced assets.
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset() { s_Cache.Clear(); s_Loading.Clear(); Application.s_DataPath = null; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset => m_Asset;
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get => new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); private set => m_Bytes = Encoding.UTF8.GetBytes(value ?? ""); }
		public override string ToString() => text;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static string s_DataPath;

		// The repo's Assets folder: GAME_DATA_PATH, or the nearest "Assets" folder above the current or the program's directory.
		public static string dataPath => s_DataPath ??= Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory) ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
		/// <summary>
		/// These are fixed answers: the platform is always Android and isPlaying is always true,
		/// unlike Unity, which reports the real platform and play state.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static string version => "1.0.0";
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) => Console.Out.WriteLine("OpenURL: " + url);

		static string FindAssets(string dir)
		{
			for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
			return null;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
		public static void LogException(Exception exception) =>
			Console.Out.WriteLine("Error: " + string.Join("\n", exception.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"))));
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	// Kept as a JSON object of strings in {persistentDataPath}/PlayerPrefs.json, loaded lazily and written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null;
				return s_Values ??= new Dictionary<string, string>();
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : "";
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void Reset() { s_Values = null; }
	}
}
