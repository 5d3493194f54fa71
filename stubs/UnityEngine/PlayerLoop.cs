// Stand-in for Unity's player loop, Time, coroutines and yield instructions; the host drives frames with RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public double time; public float repeat; }
		internal static readonly List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static double s_FixedAccum;

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (int i = 0, n = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4)); i < n; i++) RunFrame(dt);
		}

		public static void RunFrame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			s_FixedAccum += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_FixedAccum >= Time.fixedDeltaTime - 1e-5)
			{
				s_FixedAccum -= Time.fixedDeltaTime;
				Time.s_FixedTime += Time.fixedDeltaTime;
				Time.s_InFixed = true;
				RunStarts();
				Dispatch("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Time.s_InFixed = false;
			}
			RunStarts();
			Dispatch("Update");
			ParticleCollision.Step(Time.deltaTime);
			RunInvokes();
			Resume(Ready);
			Dispatch("LateUpdate");
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].time > Time.Now + 1e-6) continue;
				var o = s_DestroyQueue[i].obj;
				s_DestroyQueue.RemoveAt(i--);
				Object.DestroyNow(o);
			}
			SceneManager.EndOfFrame();
			Component.s_Live.RemoveAll(c => c.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		public static void Reset()
		{
			foreach (var c in Component.s_Live.ToArray())
				if (c is Transform t && t.m_Parent == null) Object.DestroyNow(t.m_GameObject);
			Component.s_Live.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
			s_FixedAccum = 0; GameObject.s_CreateInLimbo = false;
			Time.Reset(); SceneManager.Reset(); PlayerPrefs.Reset(); Resources.Reset(); Input.Reset(); Physics.Reset();
		}

		static void RunStarts()
		{
			var list = Component.s_Live;
			for (int i = 0; i < list.Count; i++)
			{
				if (!(list[i] is MonoBehaviour mb) || mb.m_Started || !mb.m_On || mb.m_Destroyed) continue;
				mb.m_Started = true;
				if (Messages.Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
			}
		}

		static void Dispatch(string message)
		{
			var list = Component.s_Live;
			for (int i = 0, n = list.Count; i < n; i++)
				if (list[i] is MonoBehaviour mb && mb.m_On && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, message);
		}

		static void RunInvokes()
		{
			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.owner == null) { s_Invokes.Remove(inv); continue; }
				if (Time.Now + 1e-6 < inv.time) continue;
				if (inv.repeat > 0f) inv.time += inv.repeat; else s_Invokes.Remove(inv);
				if (inv.owner.m_GameObject.activeInHierarchy && !Messages.Send(inv.owner, inv.method, null))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.m_NotBefore) return false;
			switch (c.m_Wait)
			{
				case WaitForSeconds _: return Time.Now + 1e-6 >= c.m_Until;
				case Coroutine other: return other.m_Done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			foreach (var c in s_Coroutines.ToArray()) if (!c.m_Done && ready(c)) Step(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Coroutine which)
		{
			foreach (var c in s_Coroutines)
				if (c.m_Owner == owner && (which == null || which == c)) c.m_Done = true;
		}

		// Runs the coroutine to its next yield; nested enumerators run at once, as in Unity.
		static void Step(Coroutine co)
		{
			co.m_Wait = null;
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				var e = co.m_Stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
				if (co.m_Done) return;
				if (!moved) { co.m_Stack.Pop(); continue; }
				object cur = e.Current;
				if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_NotBefore = Time.frameCount + 1;
				if (cur is WaitForSeconds w) co.m_Until = Time.Now + w.m_Seconds;
				if (cur is Coroutine other) { if (other.m_Done) cur = null; else other.m_Waiters.Add(co); }
				co.m_Wait = cur;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			foreach (var w in co.m_Waiters) if (!w.m_Done && w.m_Wait == co) Step(w);
		}
	}

	// Unity's messages (Awake, Update, SendMessage…): instance methods of any visibility, found by name and cached per type.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			if (s_Cache.TryGetValue((type, name), out var found)) return found;
			found = new MethodInfo[0];
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (found.Length > 0) break;
			}
			return s_Cache[(type, name)] = found;
		}

		static readonly Dictionary<(Type, string), MethodInfo> s_NoArgs = new Dictionary<(Type, string), MethodInfo>();

		internal static object Call(object target, string name)
		{
			var key = (target.GetType(), name);
			if (!s_NoArgs.TryGetValue(key, out var m)) s_NoArgs[key] = m = Find(key.Item1, name).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : Invoke(m, target, null);
		}

		internal static bool Send(object target, string name, object value)
		{
			var ms = Find(target.GetType(), name);
			var m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return false;
			Invoke(m, target, m.GetParameters().Length == 1 ? new[] { value } : null);
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}
	}

	public static class Time
	{
		internal static double s_Time, s_Real, s_FixedTime;
		internal static bool s_InFixed;
		static float s_Delta;
		static int s_Frame;

		public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
		public static float time => (float)Now;
		/// <summary>
		/// This adds up the frame lengths the host passes to RunFrame rather than reading a wall
		/// clock as Unity does, and WaitForSecondsRealtime counts on this same clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)s_Real;
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount => s_Frame;
		internal static double Now => s_InFixed ? s_FixedTime : s_Time;

		internal static void BeginFrame(float dt)
		{
			s_Frame++;
			// The delta is not capped here, whereas Unity limits it to Time.maximumDeltaTime (a
			// third of a second by default), so a long host frame here runs every fixed step it
			// covers.
			s_Delta = dt * timeScale;
			s_Time += s_Delta; s_Real += dt;
		}

		internal static void Reset()
		{
			s_Time = s_Real = s_FixedTime = 0; s_Delta = 0f; s_Frame = 0; s_InFixed = false;
			timeScale = 1f; fixedDeltaTime = 0.02f;
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
		internal object m_Wait;
		internal int m_NotBefore;
		internal double m_Until;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly double m_Until;
		public WaitForSecondsRealtime(float time) { m_Until = Time.s_Real + time; }
		public override bool keepWaiting => Time.s_Real + 1e-6 < m_Until;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal float m_Progress;
		internal bool m_Done, m_Allow = true;
		public bool isDone => m_Done;
		public float progress => m_Progress;
		public bool allowSceneActivation { get => m_Allow; set => m_Allow = value; }
		internal void Complete() { m_Progress = 1f; m_Done = true; }
	}
}
