// Stand-in for Unity's AssetBundleManager: loads "{url}/{bundle}/{asset}.json" (http or folder) in the JSON asset format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }
		public abstract bool IsDone();
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
	{
		public override bool IsDone() { return AssetBundleManager.IsInitialized(); }
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		readonly string bundle, asset;
		readonly Type type;
		readonly Task<string> fetch;
		Object result;
		bool done;

		internal AssetBundleLoadAssetOperation(string bundle, string asset, Type type)
		{
			this.bundle = bundle; this.asset = asset; this.type = type;
			Object cached;
			if (AssetBundleManager.cache.TryGetValue(bundle + "|" + asset, out cached) && cached != null) { result = cached; done = true; }
			else fetch = AssetBundleManager.FetchAsync(bundle, asset);
		}

		public override bool IsDone()
		{
			if (!done && fetch.IsCompleted)
			{
				done = true;
				string json = fetch.Status == TaskStatus.RanToCompletion ? fetch.Result : null;
				if (json == null) Debug.LogWarning("AssetBundleManager: no asset '" + asset + "' in bundle '" + bundle + "' at " + AssetBundleManager.BaseDownloadingURL + (fetch.Exception != null ? " (" + fetch.Exception.GetBaseException().Message + ")" : ""));
				else result = AssetBundleManager.Read(bundle, asset, json, type);
			}
			return done;
		}

		public T GetAsset<T>() where T : Object { return IsDone() ? result as T : null; }
	}

	public class AssetBundleManager : MonoBehaviour
	{
		static readonly HttpClient http = new HttpClient();
		static bool initialized;
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly HashSet<string> loading = new HashSet<string>();
		static string baseUrl;

		public static string BaseDownloadingURL
		{
			get { return baseUrl ?? Application.dataPath + "/AssetBundles/"; }
			set { baseUrl = value; }
		}

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			if (!absolutePath.EndsWith("/")) absolutePath += "/";
			baseUrl = absolutePath;
		}

		public static bool IsInitialized() { return initialized; }

		/// <summary>
		/// Initialize only sets a flag here, so the returned operation is done at once. Unity's
		/// AssetBundleManager instead starts downloading the manifest bundle and is done only once
		/// that manifest has loaded.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			initialized = true;
			return new AssetBundleLoadManifestOperation();
		}

		/// <summary>
		/// Here the asset is read from a JSON file named after the bundle and asset, not from a
		/// built AssetBundle as in Unity's manager.
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(assetBundleName.ToLowerInvariant(), assetName, type);
		}

		/// <summary>
		/// Here this only forgets cached assets of that bundle. Unity's manager unloads the loaded
		/// AssetBundle itself.
		/// </summary>
		public static void UnloadAssetBundle(string assetBundleName)
		{
			string prefix = assetBundleName.ToLowerInvariant() + "|";
			foreach (var key in new List<string>(cache.Keys)) if (key.StartsWith(prefix)) cache.Remove(key);
		}

		static bool IsHttp(string url) { return url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase); }

		static string FilePath(string bundle, string asset)
		{
			string root = BaseDownloadingURL;
			if (root.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) root = new Uri(root).LocalPath;
			string path = Path.Combine(root, bundle, asset + ".json");
			if (File.Exists(path)) return path;
			string lower = Path.Combine(root, bundle, asset.ToLowerInvariant() + ".json");
			return File.Exists(lower) ? lower : null;
		}

		internal static async Task<string> FetchAsync(string bundle, string asset)
		{
			if (IsHttp(BaseDownloadingURL))
			{
				using (var res = await http.GetAsync(BaseDownloadingURL + bundle + "/" + string.Join("/", Array.ConvertAll(asset.Split('/'), Uri.EscapeDataString)) + ".json").ConfigureAwait(false))
					return res.IsSuccessStatusCode ? await res.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
			}
			string path = FilePath(bundle, asset);
			return path == null ? null : await File.ReadAllTextAsync(path).ConfigureAwait(false);
		}

		internal static Object Read(string bundle, string asset, string json, Type type)
		{
			string key = bundle + "|" + asset;
			if (!loading.Add(key)) return null;
			try
			{
				var obj = AssetFormat.Read(json, type == typeof(Object) ? null : type, (path, t) => Resolve(bundle, path, t));
				if (obj == null) return null;
				if (obj.name == "") obj.name = Path.GetFileName(asset);
				return cache[key] = obj;
			}
			finally { loading.Remove(key); }
		}

		// A reference "@path" inside a bundle asset: another asset of the same bundle, else a Resources asset.
		static Object Resolve(string bundle, string path, Type type)
		{
			Object cached;
			if (cache.TryGetValue(bundle + "|" + path, out cached) && cached != null) return cached;
			string json;
			try { json = FetchAsync(bundle, path).GetAwaiter().GetResult(); }
			catch (Exception) { json = null; }
			return json != null ? Read(bundle, path, json, type) : Resources.Load(path, type);
		}
	}
}
