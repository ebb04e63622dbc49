// Stand-in for Unity's player loop (Unity is not rebuilt), and the small API the host drives it
// with: scenes registered by index and built by the host, one frame per Step, taps, focus, drags
// and clicks. Script messages (Awake, OnEnable, Start, Update, ...) are found by name, as Unity
// does. An exception in a script is printed and kept in Errors, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
	public static class Engine
	{
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static int pendingScene = -1;
		static bool loading;
		static List<GameObject> loadedRoots;

		public static readonly List<string> Errors = new List<string>();

		public static int screenWidth = 1080;
		public static int screenHeight = 1920;

		/// <summary>The host's builder of scene index.</summary>
		public static void RegisterScene(int index, Action build)
		{
			sceneBuilders[index] = build;
		}

		/// <summary>Builds the scene now: its objects wake only once the whole scene is built.</summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject root in roots.ToList())
				if (!root.keptOnLoad)
					DestroyNow(root);
			loading = true;
			loadedRoots = new List<GameObject>();
			try
			{
				sceneBuilders[index]();
			}
			finally
			{
				loading = false;
			}
			foreach (GameObject root in loadedRoots)
				if (!root.destroyed && root.transform.parent == null && root.activeInHierarchy)
					Activate(root);
			loadedRoots = null;
		}

		/// <summary>Destroys every object (OnDisable, OnDestroy) and clears time and input.</summary>
		public static void Reset()
		{
			foreach (GameObject root in roots.ToList())
				DestroyNow(root);
			roots.Clear();
			destroyQueue.Clear();
			pendingScene = -1;
			Physics2D.Reset();
			Input.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Errors.Clear();
		}

		/// <summary>One frame: FixedUpdate, triggers, Update, coroutines, LateUpdate, then the
		/// destroys and the scene load asked for during the frame.</summary>
		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour b in behaviours)
				if (Live(b))
				{
					StartOnce(b);
					Send(b, "FixedUpdate");
				}
			Physics2D.Simulate();
			foreach (MonoBehaviour b in behaviours)
				if (Live(b))
				{
					StartOnce(b);
					Send(b, "Update");
				}
			foreach (MonoBehaviour b in behaviours.Where(b => b.coroutines.Count > 0))
				foreach (Coroutine c in b.coroutines.ToList())
					if (Live(b) && c.Ready && b.coroutines.Contains(c))
						Resume(b, c);
			foreach (MonoBehaviour b in behaviours)
				if (Live(b))
					Send(b, "LateUpdate");
			Input.Clear();
			EndOfFrame();
		}

		public static void Run(float seconds, float dt)
		{
			for (float t = 0f; t < seconds - dt * 0.5f; t += dt)
				Step(dt);
		}

		/// <summary>A touch at the screen point (pixels from the bottom left) for the next frame.</summary>
		public static void Tap(Vector2 screenPoint)
		{
			Input.SetTouch(screenPoint);
		}

		/// <summary>Focus lost and back: OnApplicationFocus(false), then (true).</summary>
		public static void Focus()
		{
			foreach (bool focus in new[] { false, true })
				foreach (MonoBehaviour b in Behaviours())
					if (Live(b))
						Send(b, "OnApplicationFocus", focus);
		}

		/// <summary>A finger drags the scroll view by dx over a few frames and lets go: the drag
		/// handlers on its object hear it, and the ScrollRect keeps the last speed.</summary>
		public static void Drag(ScrollRect scrollRect, float dx, float dt)
		{
			const int frames = 15;
			PointerEventData data = new PointerEventData(EventSystem.current);
			GameObject go = scrollRect.gameObject;
			foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>())
				h.OnBeginDrag(data);
			for (int i = 0; i < frames; i++)
			{
				scrollRect.content.anchoredPosition += new Vector2(dx / frames, 0f);
				foreach (IDragHandler h in go.GetComponents<IDragHandler>())
					h.OnDrag(data);
				Step(dt);
			}
			scrollRect.velocity = new Vector2(dx / frames / dt, 0f);
			foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>())
				h.OnEndDrag(data);
		}

		/// <summary>Pointer down and up on a ButtonController of the object, then onClick.</summary>
		public static void Click(Button button)
		{
			Component pressable = button.gameObject.GetComponents<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == "ButtonController");
			if (pressable != null)
			{
				Send(pressable, "OnPointerDown");
				Send(pressable, "OnPointerUp");
			}
			Catch(() => button.onClick.Invoke());
		}

		/// <summary>Every object, depth first in hierarchy order.</summary>
		public static IEnumerable<GameObject> AllObjects()
		{
			foreach (GameObject root in roots.ToList())
				foreach (GameObject go in Walk(root))
					yield return go;
		}

		static IEnumerable<GameObject> Walk(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
				foreach (GameObject inner in Walk(child.gameObject))
					yield return inner;
		}

		internal static void AddRoot(GameObject go)
		{
			roots.Add(go);
			if (loading && loadedRoots != null)
				loadedRoots.Add(go);
		}

		internal static void Detach(Transform t)
		{
			if (t._parent == null)
				roots.Remove(t.gameObject);
			else
				t._parent.children.Remove(t);
		}

		internal static List<Transform> Siblings(Transform t)
		{
			return t._parent != null ? t._parent.children : new List<Transform>();
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		internal static void RequestScene(int index)
		{
			pendingScene = index;
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				List<Object> queue = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (Object obj in queue)
				{
					if (obj.destroyed)
						continue;
					if (obj is GameObject)
						DestroyNow((GameObject)obj);
					else
						DestroyComponent((Component)obj);
				}
			}
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
			}
		}

		static void DestroyNow(GameObject go)
		{
			if (go.activeInHierarchy)
				Deactivate(go);
			foreach (GameObject inner in Walk(go).ToList())
				foreach (MonoBehaviour b in inner.GetComponents<MonoBehaviour>())
					if (b.awoken)
						Send(b, "OnDestroy");
			Detach(go.transform);
			foreach (GameObject inner in Walk(go).ToList())
			{
				inner.destroyed = true;
				foreach (Component c in inner.components)
					c.destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && b.isActiveAndEnabled)
				Send(b, "OnDisable");
			if (b != null && b.awoken)
				Send(b, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
				{
					Component c = go.GetComponent(type);
					if (c != null)
						return c;
				}
			return null;
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			if (loading)
				return;
			bool now = go.activeInHierarchy;
			if (!was && now)
				Activate(go);
			else if (was && !now)
				Deactivate(go);
		}

		/// <summary>Awake (once) and OnEnable on the object and its active children.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				if (!go.activeInHierarchy)
					return;
				Awaken(b);
			}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf && go.activeInHierarchy)
					Activate(child.gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				if (b.awoken && b.enabled)
					Send(b, "OnDisable");
				b.coroutines.Clear();
			}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
		}

		internal static void Awaken(Component component)
		{
			MonoBehaviour b = component as MonoBehaviour;
			if (b == null || loading)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
				Send(b, "OnEnable");
		}

		static bool Live(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;
		}

		static void StartOnce(MonoBehaviour b)
		{
			if (!b.started)
			{
				b.started = true;
				Send(b, "Start");
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in AllObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour)
							list.Add((MonoBehaviour)c);
			return list;
		}

		internal static void Resume(MonoBehaviour owner, Coroutine coroutine)
		{
			bool more = false;
			Catch(() => more = coroutine.routine.MoveNext());
			if (!more)
			{
				owner.coroutines.Remove(coroutine);
				return;
			}
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.resumeAt = wait != null ? Time.time + wait.seconds : Time.time;
			coroutine.frame = Time.frameCount;
		}

		/// <summary>Calls the script's message method by name, if its class has one.</summary>
		internal static void Send(Component target, string message, params object[] args)
		{
			MethodInfo method = Message(target.GetType(), message, args.Length);
			if (method != null)
				Catch(() => method.Invoke(target, args.Length == 0 ? null : args));
		}

		static MethodInfo Message(Type type, string name, int parameters)
		{
			MethodInfo method;
			if (messages.TryGetValue((type, name), out method))
				return method;
			for (Type t = type; t != null && method == null; t = t.BaseType)
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
			messages[(type, name)] = method;
			return method;
		}

		static void Catch(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Errors.Add(inner.ToString());
				Console.Error.WriteLine(inner);
			}
		}
	}
}
