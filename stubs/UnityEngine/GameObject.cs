// Stand-in for Unity's GameObject: components, hierarchy activation, tags, layers, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal static bool s_CreateInLimbo;
		internal List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_Limbo = s_CreateInLimbo;
		internal int m_Scene = SceneManagement.SceneManager.CreationHandle;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			AddInternal(new Transform());
		}

		public Transform transform => (Transform)m_Components[0];
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is stored here, while Unity only accepts layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined in the Tag Manager.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value; }
		public bool CompareTag(string tag) => m_Tag == tag;
		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy => m_ActiveSelf && !m_Limbo && !m_Destroyed && (transform.m_Parent == null || transform.m_Parent.m_GameObject.activeInHierarchy);
		internal int SceneHandle { get { var t = transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GameObject.m_Scene; } }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			if (before != activeInHierarchy) RefreshTree();
		}

		// Brings every component of the subtree in line with its active state (Awake, OnEnable, OnDisable).
		internal void RefreshTree()
		{
			foreach (var c in m_Components.ToArray()) c.Refresh();
			foreach (var ch in transform.m_Children.ToArray()) if (ch.m_GameObject.m_ActiveSelf) ch.m_GameObject.RefreshTree();
		}

		internal void Collect(List<GameObject> list)
		{
			list.Add(this);
			foreach (var ch in transform.m_Children) ch.m_GameObject.Collect(list);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (typeof(Transform).IsAssignableFrom(componentType))
				return transform.GetType() == componentType ? null : ReplaceTransform(componentType);
			var c = (Component)Activator.CreateInstance(componentType, true);
			if (c is MonoBehaviour) Serialization.ApplyDefaults(c);
			return AddInternal(c);
		}

		internal Component AddInternal(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (!m_Limbo) { Component.s_Live.Add(c); c.Refresh(); }
			return c;
		}

		Transform ReplaceTransform(Type type)
		{
			var old = transform;
			var nt = (Transform)Activator.CreateInstance(type, true);
			nt.m_GameObject = this;
			nt.m_LocalPosition = old.m_LocalPosition; nt.m_LocalRotation = old.m_LocalRotation; nt.m_LocalScale = old.m_LocalScale;
			nt.m_Parent = old.m_Parent; nt.m_Children = old.m_Children;
			if (nt.m_Parent != null) nt.m_Parent.m_Children[nt.m_Parent.m_Children.IndexOf(old)] = nt;
			foreach (var ch in nt.m_Children) ch.m_Parent = nt;
			m_Components[0] = nt;
			old.m_Destroyed = true;
			if (!m_Limbo) Component.s_Live.Add(nt);
			return nt;
		}

		internal void GoLive()
		{
			m_Limbo = false;
			foreach (var c in m_Components) Component.s_Live.Add(c);
			foreach (var ch in transform.m_Children) ch.m_GameObject.GoLive();
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_Components) if (c is T t) return t;
			return default;
		}

		public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			void Walk(GameObject g)
			{
				if (!includeInactive && !g.ActiveChain) return;
				list.AddRange(g.m_Components.OfType<T>());
				foreach (var ch in g.transform.m_Children) Walk(ch.m_GameObject);
			}
			Walk(this);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.ActiveChain && t.m_GameObject.GetComponent<T>() is T c) return c;
			return default;
		}

		// activeInHierarchy, except that a prefab asset counts as its own scene.
		bool ActiveChain => m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.m_GameObject.ActiveChain);

		public void SendMessage(string methodName, object value, SendMessageOptions options) => Send(methodName, value, options, false);

		internal void Send(string methodName, object value, SendMessageOptions options, bool upwards)
		{
			bool received = false;
			for (var t = transform; t != null; t = upwards ? t.m_Parent : null)
				foreach (var c in t.m_GameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Messages.Send(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var t in All<Transform>())
			{
				if (t.name != parts[parts.Length - 1] || !t.m_GameObject.activeInHierarchy) continue;
				var p = t; int i = parts.Length - 1;
				while (i > 0 && p.m_Parent != null && p.m_Parent.name == parts[i - 1]) { p = p.m_Parent; i--; }
				if (i == 0 && (!rooted || p.m_Parent == null)) return t.m_GameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// An unknown tag simply matches nothing and gives an empty array or null, whereas Unity
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => All<GameObject>().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();
	}
}
