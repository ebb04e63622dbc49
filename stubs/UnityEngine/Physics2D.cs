// Stand-in for Unity's 2D physics (Unity is not rebuilt): box and circle trigger colliders on
// objects with a layer. Each frame, when a collider with a Rigidbody2D on its object or a parent
// starts to overlap another collider, OnTriggerEnter2D(other) goes to the scripts of both sides
// (the collider's object and the body's object). Raycast with a zero direction is a point test.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
	}

	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		internal Vector2 Center
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
			}
		}

		/// <summary>Half size of the box around the collider, in world units.</summary>
		internal abstract Vector2 Extents { get; }

		internal abstract bool Contains(Vector2 point);

		internal bool Overlaps(Collider2D other)
		{
			CircleCollider2D a = this as CircleCollider2D;
			CircleCollider2D b = other as CircleCollider2D;
			if (a != null && b != null)
				return (a.Center - b.Center).magnitude < a.WorldRadius + b.WorldRadius;
			if (a != null || b != null)
			{
				CircleCollider2D circle = a ?? b;
				Collider2D box = a != null ? other : this;
				Vector2 c = circle.Center, bc = box.Center, e = box.Extents;
				Vector2 nearest = new Vector2(Mathf.Clamp(c.x, bc.x - e.x, bc.x + e.x), Mathf.Clamp(c.y, bc.y - e.y, bc.y + e.y));
				return (c - nearest).magnitude < circle.WorldRadius;
			}
			Vector2 d = Center - other.Center, sum = Extents + other.Extents;
			return Math.Abs(d.x) < sum.x && Math.Abs(d.y) < sum.y;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Vector2 Extents
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) * 0.5f;
			}
		}

		internal override bool Contains(Vector2 point)
		{
			Vector2 d = point - Center, e = Extents;
			return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
			}
		}

		internal override Vector2 Extents
		{
			get { return new Vector2(WorldRadius, WorldRadius); }
		}

		internal override bool Contains(Vector2 point)
		{
			return (point - Center).magnitude <= WorldRadius;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>With a zero direction: the first collider on a layer of the mask under the point.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			foreach (Collider2D c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Contains(origin))
					return new RaycastHit2D { collider = c };
			return new RaycastHit2D();
		}

		static List<Collider2D> Colliders()
		{
			List<Collider2D> list = new List<Collider2D>();
			foreach (GameObject go in Engine.AllObjects())
				if (go.activeInHierarchy)
					list.AddRange(go.GetComponents<Collider2D>().Where(c => c.enabled));
			return list;
		}

		internal static void Reset()
		{
			touching.Clear();
		}

		/// <summary>Sends OnTriggerEnter2D for the pairs that began to overlap this frame.</summary>
		internal static void Simulate()
		{
			List<Collider2D> colliders = Colliders();
			List<Collider2D> moving = colliders.Where(c => c.attachedRigidbody != null).ToList();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
			foreach (Collider2D a in moving)
				foreach (Collider2D b in colliders)
				{
					if (a == b || (b.attachedRigidbody != null && (b.attachedRigidbody == a.attachedRigidbody || moving.IndexOf(b) < moving.IndexOf(a))))
						continue;
					if (!a.Overlaps(b))
						continue;
					now.Add((a, b));
					if (!touching.Contains((a, b)))
						entered.Add((a, b));
				}
			touching = now;
			foreach ((Collider2D a, Collider2D b) in entered)
			{
				Notify(a, b);
				Notify(b, a);
			}
		}

		static void Notify(Collider2D self, Collider2D other)
		{
			if (self.destroyed || other.destroyed)
				return;
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
				targets.Add(body.gameObject);
			foreach (GameObject go in targets)
				foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
					Engine.Send(b, "OnTriggerEnter2D", other);
		}
	}
}
