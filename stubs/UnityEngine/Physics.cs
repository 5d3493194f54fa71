// Stand-in for Unity's physics (UnityEngine): Rigidbody, colliders as bounds, Physics queries, contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5 }
	public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

	[Flags]
	public enum RigidbodyConstraints { FreezeAll = 126 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		Vector3 accel, movePos;
		Quaternion moveRot;
		/// <summary>
		/// A body sleeps here only after Sleep(), and only AddForce or WakeUp wake it, so a
		/// velocity set on a sleeping body is ignored until then; Unity also puts slow bodies to
		/// sleep by itself and wakes them when their velocity is set or something hits them.
		/// </summary>
		bool sleeping, hasMovePos, hasMoveRot;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Acceleration) accel += force;
			else accel += force / mass;
			sleeping = false;
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = position - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = (position - explosionPosition).magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((d.sqrMagnitude > 0f ? d.normalized : Vector3.up) * explosionForce * scale, mode);
		}
		public void MovePosition(Vector3 position) { movePos = position; hasMovePos = true; }
		public void MoveRotation(Quaternion rot) { moveRot = rot; hasMoveRot = true; }
		public void Sleep() { velocity = angularVelocity = accel = Vector3.zero; sleeping = true; }
		public void WakeUp() => sleeping = false;

		// Frozen axes (bits 2/4/8 position, 16/32/64 rotation) take their value from keep.
		internal Vector3 Freeze(Vector3 v, Vector3 keep, int bit)
		{
			int c = (int)constraints;
			if ((c & bit) != 0) v.x = keep.x;
			if ((c & bit * 2) != 0) v.y = keep.y;
			if ((c & bit * 4) != 0) v.z = keep.z;
			return v;
		}

		internal void Step(float dt)
		{
			if (isKinematic)
			{
				if (hasMovePos) transform.position = movePos;
				if (hasMoveRot) transform.rotation = moveRot;
			}
			else if (!sleeping)
			{
				Vector3 v = velocity + accel * dt + (useGravity ? Physics.gravity * dt : Vector3.zero);
				velocity = v = Freeze(v * Mathf.Clamp01(1f - drag * dt), Vector3.zero, 2);
				Vector3 w = angularVelocity = Freeze(angularVelocity * Mathf.Clamp01(1f - angularDrag * dt), Vector3.zero, 16);
				Vector3 p0 = transform.position;
				transform.position = Freeze((hasMovePos ? movePos : p0) + v * dt, p0, 2);
				if (hasMoveRot || w.sqrMagnitude > 0f)
				{
					Quaternion r = hasMoveRot ? moveRot : transform.rotation;
					if (w.sqrMagnitude > 0f) r = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * r;
					transform.rotation = r;
				}
			}
			accel = Vector3.zero;
			hasMovePos = hasMoveRot = false;
		}
	}

	// World shape of a collider: a box (centre c, half extents e) grown by radius r.
	internal struct Shape { public Vector3 c, e; public float r; }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) { Rigidbody rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; }
				return null;
			}
		}
		public Bounds bounds { get { Shape s = GetShape(); return new Bounds(s.c, (s.e + Vector3.one * s.r) * 2f); } }
		public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			if (!Physics.Live(this)) return false;
			return Physics.Sweep(this, ray.origin, ray.direction, Vector3.zero, 0f, maxDistance, true, out hitInfo);
		}

		internal virtual Shape GetShape() => new Shape { c = transform.position };
		internal Vector3 World(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);
		internal Vector3 Scale => Abs(transform.lossyScale);
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
		// Half extents of the axis-aligned box around a rotated box with half extents h.
		internal Vector3 Aabb(Vector3 h)
		{
			Quaternion q = transform.rotation;
			return Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// A rotated box is kept as the axis-aligned box around it, so casts and contacts here meet
		/// a larger box than in Unity, which tests the rotated box itself.
		/// </summary>
		internal override Shape GetShape() => new Shape { c = World(center), e = Aabb(Vector3.Scale(Abs(size), Scale) * 0.5f) };
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Shape GetShape() { Vector3 s = Scale; return new Shape { c = World(center), r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z)) }; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		/// <summary>
		/// A tilted capsule becomes the axis-aligned box around its core segment, grown by the
		/// radius, which is fuller than Unity's true capsule; only an axis-aligned capsule matches.
		/// </summary>
		internal override Shape GetShape()
		{
			Vector3 s = Scale, h = Vector3.zero;
			int d = Mathf.Clamp(direction, 0, 2);
			float r = Math.Abs(radius) * Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
			h[d] = Math.Max(0f, Math.Abs(height) * s[d] * 0.5f - r);
			return new Shape { c = World(center), e = Aabb(h), r = r };
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
	}

	public struct ContactPoint
	{
		internal ContactPoint(Vector3 normal, Collider otherCollider) { this.normal = normal; this.otherCollider = otherCollider; }
		public Vector3 normal { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>
	/// Each Collision here carries one contact, with just a normal and the other collider, whereas
	/// Unity reports every contact point with its position and also gives relativeVelocity and
	/// impulse.
	/// </summary>
	public class Collision
	{
		internal Collision(Collider other, Vector3 normal)
		{
			gameObject = other.gameObject;
			contacts = new[] { new ContactPoint(normal, other) };
		}
		public GameObject gameObject { get; }
		public ContactPoint[] contacts { get; }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers { get; set; } = true;
		const float Skin = 0.01f, Tol = 1e-3f;
		struct Contact { public bool trigger; public Vector3 normal; }
		static Dictionary<(Collider, Collider), Contact> contacts = new Dictionary<(Collider, Collider), Contact>();

		internal static void Reset() { gravity = new Vector3(0f, -9.81f, 0f); queriesHitTriggers = true; contacts.Clear(); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = Query(origin, direction, Vector3.zero, 0f, maxDistance, layerMask, queryTriggerInteraction, true);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		/// <summary>
		/// The capsule is swept as the axis-aligned box around its segment grown by radius, and
		/// hits come back sorted by distance, an order Unity does not promise for its cast-all
		/// queries.
		/// </summary>
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
			=> Query((point1 + point2) * 0.5f, direction, Collider.Abs(point2 - point1) * 0.5f, radius, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

		internal static bool Live(Collider c) => c && c.enabled && c.gameObject.activeInHierarchy;

		static List<RaycastHit> Query(Vector3 o, Vector3 dir, Vector3 ext, float radius, float maxDistance, int mask, QueryTriggerInteraction q, bool ray)
		{
			var hits = new List<RaycastHit>();
			bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			foreach (Collider c in Object.All<Collider>())
				if (Live(c) && (triggers || !c.isTrigger) && (mask & (1 << c.gameObject.layer)) != 0 && Sweep(c, o, dir, ext, radius, maxDistance, ray, out RaycastHit h))
					hits.Add(h);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		// Moves a box (half extents ext) grown by radius from o along dir against collider c. A ray (ray = true) starting
		// inside c misses it; a cast starting inside hits at distance 0.
		internal static bool Sweep(Collider c, Vector3 o, Vector3 dir, Vector3 ext, float radius, float maxDistance, bool ray, out RaycastHit hit)
		{
			hit = default;
			if (dir.sqrMagnitude < 1e-12f) return false;
			dir = dir.normalized;
			Shape s = c.GetShape();
			Vector3 e = s.e + ext;
			float R = s.r + radius, tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = s.c[i] - e[i] - R - o[i], hi = s.c[i] + e[i] + R - o[i];
				if (Math.Abs(dir[i]) < 1e-9f) { if (lo > 0f || hi < 0f) return false; continue; }
				float a = lo / dir[i], b = hi / dir[i];
				tmin = Math.Max(tmin, Math.Min(a, b)); tmax = Math.Min(tmax, Math.Max(a, b));
			}
			if (tmin > tmax || tmax < 0f || tmin > maxDistance) return false;
			float t = Math.Max(tmin, 0f);
			for (int k = 0; k < 64; k++)
			{
				Vector3 p = o + dir * t, cp = Clamp(p, s.c - e, s.c + e);
				float dist = (p - cp).magnitude;
				if (dist <= R + Tol)
				{
					if (ray && t == 0f && (R > 0f ? dist < R - Tol : Inside(p, s.c, e))) return false;
					Vector3 n = dist > 1e-5f ? (p - cp) / dist : FaceNormal(p, s.c, e);
					hit = new RaycastHit { point = p - n * radius, normal = n, distance = t, collider = c };
					return true;
				}
				t += dist - R;
				if (t > tmax || t > maxDistance) return false;
			}
			return false;
		}

		static Vector3 Clamp(Vector3 p, Vector3 a, Vector3 b) => new Vector3(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y), Mathf.Clamp(p.z, a.z, b.z));
		static bool Inside(Vector3 p, Vector3 c, Vector3 e) => Math.Abs(p.x - c.x) < e.x - Tol && Math.Abs(p.y - c.y) < e.y - Tol && Math.Abs(p.z - c.z) < e.z - Tol;
		// Outward normal of the face of box (c, e) nearest to p, which lies in the box.
		static Vector3 FaceNormal(Vector3 p, Vector3 c, Vector3 e)
		{
			int best = 0;
			for (int i = 1; i < 3; i++) if (e[i] - Math.Abs(p[i] - c[i]) < e[best] - Math.Abs(p[best] - c[best])) best = i;
			Vector3 n = Vector3.zero;
			n[best] = p[best] >= c[best] ? 1f : -1f;
			return n;
		}

		// Whether a touches b (within Skin); n points from b to a, depth > 0 is penetration.
		static bool Overlap(Shape a, Shape b, out Vector3 n, out float depth)
		{
			Vector3 e = a.e + b.e, cp = Clamp(a.c, b.c - e, b.c + e);
			float R = a.r + b.r, dist = (a.c - cp).magnitude;
			n = Vector3.zero; depth = 0f;
			if (dist > R + Skin) return false;
			if (dist > 1e-5f) { n = (a.c - cp) / dist; depth = R - dist; }
			else { n = FaceNormal(a.c, b.c, e); int i = n.x != 0f ? 0 : n.y != 0f ? 1 : 2; depth = R + e[i] - Math.Abs(a.c[i] - b.c[i]); }
			return true;
		}

		// One physics step: bodies move, solid contacts push dynamic bodies out, contact messages are sent.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.All<Rigidbody>()) if (rb && rb.gameObject.activeInHierarchy) rb.Step(dt);
			var cols = new List<Collider>(); var shapes = new List<Shape>(); var bodies = new List<Rigidbody>();
			var parts = new Dictionary<Rigidbody, List<int>>();
			foreach (Collider c in Object.All<Collider>())
			{
				if (!Live(c)) continue;
				Rigidbody rb = c.attachedRigidbody;
				if (rb != null) { if (!parts.TryGetValue(rb, out var l)) parts[rb] = l = new List<int>(); l.Add(cols.Count); }
				cols.Add(c); shapes.Add(c.GetShape()); bodies.Add(rb);
			}
			// Contacts here only move dynamic bodies out of overlap and remove their velocity into
			// the normal, with no friction, bounce or torque, unlike Unity's physics engine.
			void Push(int i, Vector3 delta, Vector3 n)
			{
				Rigidbody rb = bodies[i];
				delta = rb.Freeze(delta, Vector3.zero, 2);
				rb.transform.position += delta;
				float into = Vector3.Dot(rb.velocity, n);
				if (into < 0f) rb.velocity -= n * into;
				foreach (int k in parts[rb]) { Shape s = shapes[k]; s.c += delta; shapes[k] = s; }
			}
			var now = new Dictionary<(Collider, Collider), Contact>();
			for (int i = 0; i < cols.Count; i++)
			{
				Rigidbody a = bodies[i];
				if (a == null) continue;
				for (int j = 0; j < cols.Count; j++)
				{
					Rigidbody b = bodies[j];
					if (j == i || b == a || (b != null && j < i) || !Overlap(shapes[i], shapes[j], out Vector3 n, out float depth)) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger, dynA = !a.isKinematic, dynB = b != null && !b.isKinematic;
					if (!trigger && !dynA && !dynB) continue;
					if (!trigger && depth > 0f)
					{
						if (dynA && dynB) { Push(i, n * depth * 0.5f, n); Push(j, n * -depth * 0.5f, -n); }
						else if (dynA) Push(i, n * depth, n);
						else Push(j, n * -depth, -n);
					}
					now[(cols[i], cols[j])] = new Contact { trigger = trigger, normal = n };
				}
			}
			var prev = contacts;
			contacts = now;
			foreach (var kv in now) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, prev.ContainsKey(kv.Key) ? "Stay" : "Enter");
			foreach (var kv in prev)
				if (!now.ContainsKey(kv.Key) && Live(kv.Key.Item1) && Live(kv.Key.Item2)) Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
		}

		static void Send(Collider a, Collider b, Contact k, string phase)
		{
			string msg = (k.trigger ? "OnTrigger" : "OnCollision") + phase;
			Deliver(a, msg, k.trigger ? b : new Collision(b, k.normal));
			Deliver(b, msg, k.trigger ? a : new Collision(a, -k.normal));
		}

		// Sends msg to the MonoBehaviours of self's GameObject and of its Rigidbody's GameObject.
		static void Deliver(Collider self, string msg, object arg)
		{
			if (!self) return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			Invoke(go, msg, arg);
			if (rb != null && rb.gameObject != go) Invoke(rb.gameObject, msg, arg);
		}

		static void Invoke(GameObject go, string msg, object arg)
		{
			if (!go || !go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) if (mb) Messages.Send(mb, msg, arg);
		}
	}
}
