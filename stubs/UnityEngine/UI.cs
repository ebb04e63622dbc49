// Stand-in for Unity UI and its event system (Unity is not rebuilt): graphics keep their sprite,
// colour, text and fill; a ScrollRect moves its content by a velocity that decays each frame;
// Button keeps its onClick for the host's clicks; EventSystem.RaycastAll lists the active graphics
// with raycastTarget under a screen point.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

namespace UnityEngine
{
	/// <summary>Marks the root of a UI; its rectangle is the screen.</summary>
	public class Canvas : Behaviour
	{
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToList())
				call();
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;

		/// <summary>The rectangle takes the sprite's size.</summary>
		public void SetNativeSize()
		{
			if (sprite != null)
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public class Button : MonoBehaviour
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class CanvasScaler : Behaviour
	{
		public Vector2 referenceResolution = new Vector2(750f, 1334f);
	}

	/// <summary>
	/// A drag moves the content; when the finger lets go the content keeps moving at the drag's
	/// speed, which decays by decelerationRate per second and stops below 1 unit a second.
	/// </summary>
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public Vector2 velocity;
		public float decelerationRate = 0.135f;
		bool dragging;

		public void OnBeginDrag(PointerEventData eventData)
		{
			dragging = true;
			velocity = Vector2.zero;
		}

		public void OnDrag(PointerEventData eventData)
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			dragging = false;
		}

		void LateUpdate()
		{
			if (dragging || content == null || velocity == Vector2.zero)
				return;
			content.anchoredPosition += velocity * Time.deltaTime;
			velocity *= Mathf.Pow(decelerationRate, Time.deltaTime);
			if (velocity.magnitude < 1f)
				velocity = Vector2.zero;
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public class PointerEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable()
		{
			current = this;
		}

		/// <summary>
		/// The active, enabled graphics with raycastTarget whose rectangle holds the point, the one
		/// drawn last first. A canvas spans the screen: a screen point maps onto its rectangle.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			List<GameObject> hits = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects())
			{
				Canvas canvas = go.GetComponent<Canvas>();
				if (canvas == null || !go.activeInHierarchy || !(go.transform is RectTransform))
					continue;
				RectTransform area = (RectTransform)go.transform;
				Vector2 local = new Vector2((eventData.position.x / Engine.screenWidth - 0.5f) * area.sizeDelta.x,
					(eventData.position.y / Engine.screenHeight - 0.5f) * area.sizeDelta.y);
				Vector3 scale = area.lossyScale;
				Vector2 point = (Vector2)area.position + new Vector2(local.x * scale.x, local.y * scale.y);
				foreach (GameObject inner in Engine.AllObjects().SkipWhile(o => o != go).Skip(1).TakeWhile(o => IsUnder(o.transform, area)))
				{
					Graphic graphic = inner.GetComponent<Graphic>();
					if (graphic != null && graphic.raycastTarget && graphic.enabled && inner.activeInHierarchy && Holds(graphic.rectTransform, point))
						hits.Add(inner);
				}
			}
			hits.Reverse();
			raycastResults.AddRange(hits.Select(h => new RaycastResult { gameObject = h }));
		}

		static bool IsUnder(Transform t, Transform ancestor)
		{
			for (; t != null; t = t.parent)
				if (t == ancestor)
					return true;
			return false;
		}

		static bool Holds(RectTransform rect, Vector2 point)
		{
			Vector3 scale = rect.lossyScale;
			Vector2 d = point - (Vector2)rect.position;
			return Math.Abs(d.x) <= Math.Abs(rect.sizeDelta.x * scale.x) * 0.5f && Math.Abs(d.y) <= Math.Abs(rect.sizeDelta.y * scale.y) * 0.5f;
		}
	}
}
