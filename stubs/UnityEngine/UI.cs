// Stand-in for Unity's UI (UnityEngine.UI, Canvas, RectTransform, Sprite): property bags whose events fire.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceCamera = 1 }

	public sealed class Sprite : Object { }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode;
		[SerializeField] Camera m_Camera;
		public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
		public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
	}

	public class RectTransform : Transform
	{
		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
		public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

		internal static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

		Vector2 AnchorReference()
		{
			if (!(parent is RectTransform p)) return Vector2.zero;
			Rect r = p.rect;
			return r.min + Mul(r.size, m_AnchorMin + Mul(m_AnchorMax - m_AnchorMin, m_Pivot));
		}

		public Vector2 anchoredPosition
		{
			get { Vector3 l = localPosition; return new Vector2(l.x, l.y) - AnchorReference(); }
			set { Vector2 a = value + AnchorReference(); localPosition = new Vector3(a.x, a.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 ps = parent is RectTransform p ? p.rect.size : Vector2.zero;
				Vector2 size = Mul(ps, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 offsetMin
		{
			get => anchoredPosition - Mul(m_SizeDelta, m_Pivot);
			set { Vector2 d = value - offsetMin; m_SizeDelta -= d; anchoredPosition += Mul(d, Vector2.one - m_Pivot); }
		}

		public Vector2 offsetMax
		{
			get => anchoredPosition + Mul(m_SizeDelta, Vector2.one - m_Pivot);
			set { Vector2 d = value - offsetMax; m_SizeDelta += d; anchoredPosition += Mul(d, m_Pivot); }
		}
	}

	public static class RectTransformUtility
	{
		// A screen-space canvas filling the screen: the screen point relative to the pivot, scaled to the rect's size.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector2 screen = new Vector2(Screen.width, Screen.height), size = rect.rect.size;
			Vector2 scale = screen.x > 0 && screen.y > 0 && size.x > 0 && size.y > 0 ? new Vector2(size.x / screen.x, size.y / screen.y) : Vector2.one;
			// Unlike Unity, cam and the rect's placement on screen are ignored here, and the
			// result is always true; Unity returns false when the screen point's ray misses the
			// rect's plane.
			localPoint = RectTransform.Mul(screenPoint - RectTransform.Mul(screen, rect.pivot), scale);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] protected Color m_Color = Color.white;
		public Color color { get => m_Color; set => m_Color = value; }
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] protected int m_FontSize = 14;
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }

		// Lines (wrapped at an average glyph width of half the font size) times the font size.
		public virtual float preferredHeight
		{
			get
			{
				RectTransform rt = rectTransform;
				float w = rt != null ? rt.rect.width : 0f, glyph = m_FontSize * 0.5f;
				int lines = 0;
				foreach (string l in m_Text.Split('\n'))
					lines += w > glyph ? Math.Max(1, (int)Math.Ceiling(l.Length * glyph / w)) : 1;
				return lines * m_FontSize;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] protected Sprite m_Sprite;
		[SerializeField] protected float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] protected Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] protected bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] protected ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
	}

	public class Toggle : Selectable
	{
		[SerializeField] protected bool m_IsOn;
		public bool isOn { get => m_IsOn; set => m_IsOn = value; }
	}

	public class Slider : Selectable
	{
		// The game's sliders run from 0 to 1.
		[SerializeField] protected float m_Value;
		/// <summary>
		/// Setting value fires no onValueChanged event here, unlike Unity's Slider.
		/// </summary>
		public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Password = 7 }
		[SerializeField] protected string m_Text = "";
		[SerializeField] protected ContentType m_ContentType;
		public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
		public string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Dropdown : Selectable
	{
		[SerializeField] protected int m_Value;
		/// <summary>
		/// Read-only here; Unity's Dropdown also lets value be set.
		/// </summary>
		public int value => m_Value;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// A stored number only: setting it moves no content, whereas Unity's ScrollRect computes
		/// it from the content and viewport bounds and moves the content when set.
		/// </summary>
		public float verticalNormalizedPosition { get; set; }
	}

	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
	}
}
