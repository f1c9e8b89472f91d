// Stand-in for Unity's physics (UnityEngine): box colliders, rigid bodies moved by their gathered
// forces, gravity and drag after each round of FixedUpdate, rays, sphere overlaps, and trigger and
// collision messages. Bodies are never pushed apart: only the game's own forces move them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, VelocityChange }

	public class Rigidbody : Component
	{
		Vector3 force, torque, velocityChange, angularChange;

		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		/// <summary>In this transform's space.</summary>
		public Vector3 centerOfMass;

		public void AddForce(Vector3 value, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force) force += value;
			else velocityChange += value;
		}

		public void AddTorque(Vector3 value, ForceMode mode = ForceMode.Force)
		{
			if (mode == ForceMode.Force) torque += value;
			else angularChange += value;
		}

		public void AddForceAtPosition(Vector3 value, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(value, mode);
			AddTorque(Vector3.Cross(position - transform.TransformPoint(centerOfMass), value), mode);
		}

		/// <summary>One number for the inertia, from the mass and the size of the body's box.</summary>
		float Inertia()
		{
			BoxCollider box = GetComponent<BoxCollider>();
			Vector3 size = box == null ? Vector3.one : Vector3.Scale(box.size, transform.localScale);
			return mass * Vector3.Dot(size, size) / 12;
		}

		internal void Step(float dt)
		{
			velocity = (velocity + (force / mass + Physics.gravity) * dt + velocityChange) * Mathf.Max(0, 1 - drag * dt);
			angularVelocity = (angularVelocity + torque / Inertia() * dt + angularChange) * Mathf.Max(0, 1 - angularDrag * dt);
			force = torque = velocityChange = angularChange = Vector3.zero;

			Vector3 centre = transform.TransformPoint(centerOfMass);
			Quaternion turn = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity);
			Vector3 arm = transform.position - centre;
			transform.rotation = turn * transform.rotation;
			transform.position = centre + velocity * dt + turn * arm;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}
	}

	/// <summary>A box of the given size about center, in its transform's space.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		Vector3 Local(Vector3 point) { return transform.InverseTransformPoint(point) - center; }

		internal bool Contains(Vector3 point)
		{
			Vector3 p = Local(point);
			return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2 && Math.Abs(p.z) <= size.z / 2;
		}

		internal Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 p = Local(point);
			Vector3 h = size / 2;
			return transform.TransformPoint(center + new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z)));
		}

		IEnumerable<Vector3> Corners()
		{
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				yield return transform.TransformPoint(center + Vector3.Scale(corner, size));
			}
		}

		internal bool Touches(BoxCollider other)
		{
			return other.Contains(transform.TransformPoint(center)) || Corners().Any(other.Contains) || other.Corners().Any(Contains);
		}

		/// <summary>Where a ray from outside first enters the box, by the slab method in the box's space.</summary>
		internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 o = Local(origin), d = Local(origin + direction) - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			Vector3 face = Vector3.zero;
			normal = Vector3.zero;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float oi = Axis(o, i), di = Axis(d, i), hi = Axis(size, i) / 2;
				if (Math.Abs(di) < 1e-9f)
				{
					if (Math.Abs(oi) > hi) return false;
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near)
				{
					near = t1;
					face = new Vector3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0) * -Math.Sign(di);
				}
				far = Math.Min(far, t2);
			}
			if (near > far || near < 0) return false;
			distance = near;
			normal = transform.rotation * face;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Transform transform;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public static class LayerMask
	{
		static List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		/// <summary>The layer of that name; a name not yet known is given the next free user layer.</summary>
		public static int NameToLayer(string layerName)
		{
			// An unknown name is added here and given the next index. Unity returns -1 for a layer
			// name it does not define.
			if (!layers.Contains(layerName)) layers.Add(layerName);
			return layers.IndexOf(layerName);
		}

		public static int GetMask(params string[] layerNames) { return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n)); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<Tuple<Collider, Collider>> contacts = new HashSet<Tuple<Collider, Collider>>();

		static BoxCollider[] Boxes() { return Object.FindObjectsOfType<BoxCollider>(); }

		/// <summary>The nearest non-trigger box that the ray enters and that does not hold the origin.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			// Triggers are skipped here, and no layer is left out. Unity's default settings let
			// rays hit triggers, and its default mask leaves out the Ignore Raycast layer.
			foreach (BoxCollider box in Boxes().Where(b => !b.isTrigger && !b.Contains(origin)))
			{
				float distance;
				Vector3 normal;
				if (box.Intersect(origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
				{
					found = true;
					hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = box };
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Boxes().Where(b => (layerMask & 1 << b.gameObject.layer) != 0 && Vector3.Distance(b.ClosestPoint(position), position) <= radius).ToArray();
		}

		static void Send(GameObject target, string message, object argument)
		{
			foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToArray())
			{
				if (behaviour.live) Engine.Call(behaviour, message, argument);
			}
		}

		/// <summary>Moves the bodies, then sends OnTriggerEnter when a body's centre enters a trigger box and
		/// OnCollisionEnter, then OnCollisionStay, while two solid boxes touch.</summary>
		internal static void Step()
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(Time.fixedDeltaTime);

			BoxCollider[] boxes = Boxes();
			HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
			foreach (BoxCollider box in boxes.Where(b => !b.isTrigger))
			{
				Rigidbody body = box.attachedRigidbody;
				if (body == null) continue;
				foreach (BoxCollider other in boxes.Where(b => b.attachedRigidbody != body))
				{
					Tuple<Collider, Collider> pair = Tuple.Create<Collider, Collider>(box, other);
					// Trigger contact counts only when the body's centre is inside the box. Solid
					// boxes count when either box holds the other's centre or a corner.
					if (other.isTrigger ? !other.Contains(body.transform.position) : !box.Touches(other)) continue;
					touching.Add(pair);
					bool stay = contacts.Contains(pair);
					if (other.isTrigger)
					{
						if (stay) continue;
						Send(body.gameObject, "OnTriggerEnter", other);
						Send(other.gameObject, "OnTriggerEnter", box);
						continue;
					}
					Rigidbody otherBody = other.attachedRigidbody;
					Send(body.gameObject, stay ? "OnCollisionStay" : "OnCollisionEnter", new Collision
					{
						collider = other,
						transform = other.transform,
						contacts = new[] { new ContactPoint { point = other.ClosestPoint(body.transform.position) } },
						relativeVelocity = body.velocity - (otherBody == null ? Vector3.zero : otherBody.velocity)
					});
				}
			}
			// Pairs that stop touching are dropped from the set and get no message. Unity sends
			// OnTriggerExit, OnTriggerStay and OnCollisionExit. A box with no body gets no
			// collision message here.
			contacts = touching;
		}
	}
}
