// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.EventSystems (EventSystem, pointer events).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> m_Calls;
		internal List<Delegate> Calls => m_Calls ??= new List<Delegate>();
		public void RemoveAllListeners() => Calls.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Calls.Add(call);
		public void Invoke() { foreach (UnityAction c in Calls.ToArray()) c(); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		public bool pointerOverUI;
		GameObject m_CurrentSelected;

		public static EventSystem current => All<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public void SetSelectedGameObject(GameObject selected) => m_CurrentSelected = selected;

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			// Unlike Unity, which raycasts through the scene's raycasters, this stub adds the
			// event system's own object whenever pointerOverUI is set.
			if (pointerOverUI) raycastResults.Add(new RaycastResult { gameObject = gameObject });
		}
	}
}
