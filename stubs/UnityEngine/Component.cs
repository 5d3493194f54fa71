// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject: lifecycle messages, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal static List<Component> s_Live = new List<Component>();
		internal GameObject m_GameObject;
		internal bool m_Awoken;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => m_GameObject.Send(methodName, value, options, true);

		// Engine components: OnComponentAdded when the component first wakes in the scene (its object active), OnComponentRemoved when it is destroyed.
		internal virtual void OnComponentAdded() { }
		internal virtual void OnComponentRemoved() { }

		internal virtual void Refresh()
		{
			if (!m_Awoken && !m_Destroyed && m_GameObject.activeInHierarchy) { m_Awoken = true; OnComponentAdded(); }
		}

		internal void Destroyed()
		{
			if (m_Awoken) { if (this is MonoBehaviour) Messages.Call(this, "OnDestroy"); else OnComponentRemoved(); }
			m_Destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; Refresh(); } }
		public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Started, m_On;

		internal override void Refresh()
		{
			if (m_Destroyed) return;
			bool active = m_GameObject.activeInHierarchy;
			if (active && !m_Awoken)
			{
				m_Awoken = true;
				Messages.Call(this, "Awake");
				if (m_Destroyed) return;
				active = m_GameObject.activeInHierarchy;
			}
			bool on = active && m_Enabled;
			if (on && !m_On) { m_On = true; Messages.Call(this, "OnEnable"); }
			else if (!on && m_On) { m_On = false; Messages.Call(this, "OnDisable"); }
			if (!active) PlayerLoop.StopCoroutines(this, null);
		}

		internal void Shutdown()
		{
			if (m_On) { m_On = false; Messages.Call(this, "OnDisable"); }
			PlayerLoop.StopCoroutines(this, null);
			PlayerLoop.s_Invokes.RemoveAll(i => i.owner == this);
		}

		public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutines(this, routine); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			PlayerLoop.s_Invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });

		public static void print(object message) => Debug.Log(message);
	}

	public class ScriptableObject : Object
	{
		internal bool m_Awoken;

		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.ApplyDefaults(so);
			so.Wake();
			return so;
		}

		internal void Wake()
		{
			if (m_Awoken) return;
			m_Awoken = true;
			Messages.Call(this, "Awake");
			Messages.Call(this, "OnEnable");
		}
	}
}
