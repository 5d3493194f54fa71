// Stand-in for Unity's UnityEngine.Object: identity, fake-null, Instantiate, Destroy and the object queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		/// <summary>
		/// IDs here count up from 1 for every object; Unity gives objects created at runtime
		/// negative IDs and only objects loaded from file positive ones.
		/// </summary>
		internal int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		string m_Name = "";

		public string name
		{
			get => this is Component c && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
			set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value ?? ""; }
		}

		public int GetInstanceID() => m_InstanceID;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
		public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !IsNull(exists);

		public static Object Instantiate(Object original) => Serialization.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Serialization.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Serialization.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serialization.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serialization.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Destroy happens at the end of the frame (or after t seconds of game time).
		public static void Destroy(Object obj, float t = 0f)
		{
			if (IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			PlayerLoop.s_DestroyQueue.Add((obj, Time.Now + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
			DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (IsNull(obj)) return;
			switch (obj)
			{
				case GameObject go:
					var all = new List<GameObject>();
					go.Collect(all);
					foreach (var g in all) foreach (var c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) mb.Shutdown();
					foreach (var g in all) foreach (var c in g.m_Components.ToArray()) c.Destroyed();
					foreach (var g in all) g.m_Destroyed = true;
					go.transform.m_Parent?.m_Children.Remove(go.transform);
					break;
				case Component comp:
					if (comp is MonoBehaviour m) m.Shutdown();
					comp.Destroyed();
					comp.m_GameObject.m_Components.Remove(comp);
					break;
				case ScriptableObject so:
					if (so.m_Awoken) { Messages.Call(so, "OnDisable"); Messages.Call(so, "OnDestroy"); }
					so.m_Destroyed = true;
					break;
				default: obj.m_Destroyed = true; break;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_Scene = SceneManagement.SceneManager.DontDestroyHandle;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => All<T>().Where(Active).ToArray();

		static bool Active(Object o) => o is GameObject g ? g.activeInHierarchy : o is Component c && c.gameObject.activeInHierarchy;

		// Live components (and, for GameObject, objects) in the scene, active or not; prefab assets are not included.
		internal static IEnumerable<T> All<T>()
		{
			var list = new List<T>();
			foreach (var c in Component.s_Live)
			{
				if (c.m_Destroyed || c.m_GameObject.m_Limbo) continue;
				if (c is T t) list.Add(t);
				else if (c is Transform && c.m_GameObject is T g) list.Add(g);
			}
			return list;
		}
	}
}
