// Stand-in for Unity's object model (Unity is not rebuilt): Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform. A destroyed object compares equal to null;
// the life cycle and the frame loop are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string _name;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public override bool Equals(object other)
		{
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Cloner.Instantiate(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Cloner.Instantiate(original, parent);
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjectOfType(type);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keptOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal Transform _transform;
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool keptOnLoad;
		internal bool _activeSelf = true;
		/// <summary>
		/// This plain field takes any int, while Unity's layer property only accepts 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			components.Add(_transform);
			Engine.AddRoot(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return _activeSelf && !destroyed && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			Engine.ActiveChanged(this, was);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(_transform is RectTransform))
			{
				RectTransform rect = new RectTransform();
				rect.CopyFrom(_transform);
				components[0] = rect;
				_transform = rect;
				return rect;
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component._gameObject = this;
			components.Add(component);
			if (activeInHierarchy)
				Engine.Awaken(component);
			return component;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject._transform; }
		}

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return _gameObject.GetComponents<T>();
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (this is MonoBehaviour && gameObject.activeInHierarchy && ((MonoBehaviour)this).awoken)
					Engine.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken;
		[NonSerialized] internal bool started;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>Runs the routine to its first yield at once; the loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Nothing here checks that the object is active, while Unity refuses to start a
			// coroutine on an inactive GameObject and logs an error.
			Coroutine coroutine = new Coroutine(routine);
			coroutines.Add(coroutine);
			Engine.Resume(this, coroutine);
			return coroutine;
		}
	}

	/// <summary>
	/// Position, scale and angles relative to the parent; the world position goes through the
	/// parents' positions and scales (rotation is left out). Angles read back in 0..360, as Unity
	/// gives them.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform _parent;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 _localPosition;
		internal Vector3 _localScale = Vector3.one;
		internal Vector3 _localEulerAngles;

		internal void CopyFrom(Transform other)
		{
			_gameObject = other._gameObject;
			_parent = other._parent;
			children.AddRange(other.children);
			foreach (Transform child in children)
				child._parent = this;
			if (_parent != null)
				_parent.children[_parent.children.IndexOf(other)] = this;
			_localPosition = other._localPosition;
			_localScale = other._localScale;
			_localEulerAngles = other._localEulerAngles;
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return new Vector3(Mathf.Angle(_localEulerAngles.x), Mathf.Angle(_localEulerAngles.y), Mathf.Angle(_localEulerAngles.z)); }
			set { _localEulerAngles = value; }
		}

		public Vector3 lossyScale
		{
			get { return _parent == null ? _localScale : Scale(_parent.lossyScale, _localScale); }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.position + Scale(_parent.lossyScale, _localPosition); }
			set { _localPosition = _parent == null ? value : Unscale(value - _parent.position, _parent.lossyScale); }
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return _parent == null ? this : _parent.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the List's ArgumentOutOfRangeException here, while
			// Unity throws a UnityException about the child being out of bounds.
			return children[index];
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		/// <summary>With worldPositionStays the world position and scale are kept, as in Unity.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			// Nothing here stops a transform from being made its own parent or a child of one of
			// its descendants; Unity rejects such a call with an error and leaves the hierarchy as
			// it was.
			Vector3 worldPosition = position;
			Vector3 worldScale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			Engine.Detach(this);
			_parent = newParent;
			if (newParent == null)
				Engine.AddRoot(gameObject);
			else
				newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				_localScale = _parent == null ? worldScale : Unscale(worldScale, _parent.lossyScale);
			}
			Engine.ActiveChanged(gameObject, was);
		}

		public void SetAsFirstSibling()
		{
			List<Transform> siblings = Engine.Siblings(this);
			siblings.Remove(this);
			siblings.Insert(0, this);
		}

		public void SetAsLastSibling()
		{
			List<Transform> siblings = Engine.Siblings(this);
			siblings.Remove(this);
			siblings.Add(this);
		}

		/// <summary>Walks a copy, so the children may change while a caller walks them.</summary>
		public IEnumerator GetEnumerator()
		{
			// Unity's own enumerator reads the live child list by index instead of walking a copy.
			return children.ToList().GetEnumerator();
		}

		static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Unscale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
		}
	}

	/// <summary>anchoredPosition is the local x, y; sizeDelta the rectangle's size.</summary>
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return new Vector2(_localPosition.x, _localPosition.y); }
			set { _localPosition = new Vector3(value.x, value.y, _localPosition.z); }
		}
	}
}
