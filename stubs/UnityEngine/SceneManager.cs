// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): scenes are names; their objects are made by the host on sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal int m_Handle;
		internal string m_Name;
		public string name => m_Name;
	}

	public static class SceneManager
	{
		class SceneOp : AsyncOperation { public string name; public LoadSceneMode mode; public bool unload, async; }

		internal const int DontDestroyHandle = -1;
		public static List<string> buildScenes = new List<string>();
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		static readonly List<Scene> s_Loaded = new List<Scene>();
		static readonly List<SceneOp> s_Ops = new List<SceneOp>();
		static int s_Active, s_Loading, s_NextHandle;

		static int Active
		{
			get
			{
				if (s_Active == 0) s_Loaded.Add(new Scene { m_Handle = s_Active = ++s_NextHandle, m_Name = buildScenes.Count > 0 ? buildScenes[0] : "Untitled" });
				return s_Active;
			}
		}

		// The scene a new object belongs to: the one being loaded (during sceneLoaded), else the active one.
		internal static int CreationHandle => s_Loading != 0 ? s_Loading : Active;

		public static Scene GetActiveScene() { int h = Active; return s_Loaded.First(s => s.m_Handle == h); }

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => s_Ops.Add(new SceneOp { name = sceneName, mode = mode });

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new SceneOp { name = sceneName, mode = mode, async = true };
			s_Ops.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			if (!s_Loaded.Any(s => s.m_Name == sceneName)) { Debug.LogError("Scene to unload is invalid: " + sceneName); return null; }
			if (s_Loaded.Count == 1) { Debug.LogError("Unloading the last loaded scene " + sceneName + " is not supported."); return null; }
			var op = new SceneOp { name = sceneName, unload = true };
			s_Ops.Add(op);
			return op;
		}

		// End of frame: async loads reach 0.9 after a frame, then load when allowSceneActivation; loads run in order.
		internal static void EndOfFrame()
		{
			foreach (var op in s_Ops.ToArray())
			{
				if (op.unload) { s_Ops.Remove(op); Unload(op.name); op.Complete(); continue; }
				// Progress jumps from 0 to 0.9 after one end of frame, unlike Unity, where
				// progress rises gradually while the scene loads.
				if (op.async && op.m_Progress < 0.9f) { op.m_Progress = 0.9f; break; }
				if (!op.allowSceneActivation) break;
				s_Ops.Remove(op);
				Load(op.name, op.mode);
				op.Complete();
			}
		}

		static void DestroyRoots(Func<int, bool> inScene)
		{
			foreach (var t in Object.All<Transform>())
				if (t.parent == null && inScene(t.gameObject.m_Scene)) Object.DestroyNow(t.gameObject);
		}

		static void Load(string name, LoadSceneMode mode)
		{
			var scene = new Scene { m_Handle = ++s_NextHandle, m_Name = name };
			if (mode == LoadSceneMode.Single)
			{
				DestroyRoots(h => h != DontDestroyHandle);
				s_Loaded.Clear();
				s_Active = scene.m_Handle;
			}
			s_Loaded.Add(scene);
			s_Loading = scene.m_Handle;
			try { sceneLoaded?.Invoke(scene, mode); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Loading = 0; }
		}

		static void Unload(string name)
		{
			int i = s_Loaded.FindIndex(s => s.m_Name == name);
			if (i < 0) return;
			int h = s_Loaded[i].m_Handle;
			DestroyRoots(x => x == h);
			s_Loaded.RemoveAt(i);
			if (s_Active == h) s_Active = s_Loaded.Count > 0 ? s_Loaded[0].m_Handle : 0;
		}

		internal static void Reset()
		{
			s_Loaded.Clear(); s_Ops.Clear(); sceneLoaded = null;
			s_Active = s_Loading = s_NextHandle = 0;
		}
	}
}
