// Engine stand-in: plain physics. No simulation: bodies, colliders and joints hold their values;
// Raycast tests rays against enabled BoxColliders; contacts are reported by the host (Engine.Touch).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static readonly HashSet<int> ignored = new HashSet<int>();
		public const int DefaultRaycastLayers = ~4;

		public static void IgnoreLayerCollision(int a, int b) { IgnoreLayerCollision(a, b, true); }
		public static void IgnoreLayerCollision(int a, int b, bool ignore)
		{
			// The pair is only recorded in the set; in Unity the physics engine then skips
			// contacts between the two layers.
			int key = Math.Min(a, b) * 64 + Math.Max(a, b);
			if (ignore)
				ignored.Add(key);
			else
				ignored.Remove(key);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }

		/// <summary>The nearest enabled box on the mask that the ray enters within the distance (a ray starting inside a box does not hit it).</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0)
					continue;
				// Only BoxColliders are tested, so spheres and other colliders are never hit,
				// unlike Unity, which raycasts against every collider type.
				foreach (Component c in go.components)
				{
					var box = c as BoxCollider;
					if (box == null || !box.enabled || box.destroyed)
						continue;
					float t;
					Vector3 normal;
					if (box.Intersect(origin, dir, out t, out normal) && t <= best)
					{
						best = t;
						found = true;
						hit = new RaycastHit { collider = box, distance = t, point = origin + dir * t, normal = normal };
					}
				}
			}
			return found;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool detectCollisions = true;
		public float sleepVelocity = 0.14f;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		[NonSerialized] bool sleeping;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			sleeping = false;
			switch (mode)
			{
				// Velocity changes at once and constraints are not applied, whereas Unity gathers
				// forces and applies them in the next physics step.
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// Torque is divided by mass and never scaled by the time step, unlike Unity, which uses
		/// the inertia tensor and scales Force and Acceleration torque by the fixed step.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.Force ? torque / mass : torque; }
		public bool IsSleeping() { return sleeping; }
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
				Vector3 ext = Vector3.zero;
				foreach (Vector3 axis in new[] { Vector3.right * half.x, Vector3.up * half.y, Vector3.forward * half.z })
				{
					Vector3 a = transform.rotation * axis;
					ext += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
				}
				return new Bounds(transform.TransformPoint(center), ext * 2f);
			}
		}

		/// <summary>Slab test in the box's own space, so rotated and scaled boxes count.</summary>
		internal bool Intersect(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(origin) - center;
			Vector3 end = transform.InverseTransformPoint(origin + dir) - center;
			Vector3 d = end - o;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axisHit = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float half = Mathf.Abs(size[i]) * 0.5f;
				if (Mathf.Abs(d[i]) < 1e-7f)
				{
					if (o[i] < -half || o[i] > half)
						return false;
					continue;
				}
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1f;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axisHit = i;
					sign = s;
				}
				tMax = Mathf.Min(tMax, t2);
			}
			if (tMax < tMin || tMin < 0f || axisHit < 0)
				return false;
			distance = tMin;
			Vector3 n = Vector3.zero;
			n[axisHit] = sign;
			normal = (transform.rotation * n).normalized;
			return true;
		}
	}
	public class SphereCollider : Collider { }

	public struct ContactPoint
	{
		public Vector3 point { get; private set; }
		public Vector3 normal { get; private set; }
		public Collider otherCollider { get; private set; }
		internal ContactPoint(Vector3 point, Vector3 normal, Collider other)
		{
			this.point = point;
			this.normal = normal;
			otherCollider = other;
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; private set; }
		public Collider collider { get; private set; }
		public Rigidbody rigidbody { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public Vector3 impactForceSum { get { return relativeVelocity * (rigidbody != null ? rigidbody.mass : 1f); } }
		internal Collision(GameObject go, Collider collider, Rigidbody body, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			gameObject = go;
			this.collider = collider;
			rigidbody = body;
			this.contacts = contacts;
			this.relativeVelocity = relativeVelocity;
		}
	}

	public struct JointMotor
	{
		public float targetVelocity;
		public float force;
	}

	public class Joint : Component
	{
		public Vector3 anchor;
		public Vector3 axis = Vector3.right;
	}

	public class HingeJoint : Joint
	{
		public JointMotor motor;
		public bool useMotor;
		/// <summary>
		/// Reports the motor's target while the motor is on, and zero otherwise, unlike Unity,
		/// which reports the joint's actual angular velocity.
		/// </summary>
		public float velocity { get { return useMotor ? motor.targetVelocity : 0f; } }
	}
}
