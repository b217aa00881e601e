// Stand-in for the Unity 4 physics: a flat ground plane at y = 0. A Rigidbody integrates forces into
// velocity and velocity into its pose each fixed step; wheels touch the ground; trigger and
// collision messages come from bounds overlap; raycasts test colliders' bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
		public Vector3 centerOfMass;
		public CollisionDetectionMode collisionDetectionMode;
		internal Vector3 force, torque;
		bool sleeping;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		Vector3 Scaled(Vector3 f, ForceMode mode) {
			switch (mode) {
			case ForceMode.Force: return f / mass;
			case ForceMode.Acceleration: return f;
			case ForceMode.Impulse: return f / mass / Time.fixedDeltaTime;
			default: return f / Time.fixedDeltaTime;
			}
		}
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode) { force += Scaled(f, mode); sleeping = false; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode) { torque += Scaled(t, mode); sleeping = false; }
		public void AddRelativeTorque(Vector3 t) { AddTorque(transform.TransformDirection(t)); }

		public Vector3 GetPointVelocity(Vector3 p) { return velocity + Vector3.Cross(angularVelocity, p - worldCenterOfMass); }
		public void SetMaxAngularVelocity(float v) { maxAngularVelocity = v; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public bool IsSleeping() { return sleeping; }

		internal void Integrate(float dt) {
			if (isKinematic || sleeping) { force = torque = Vector3.zero; return; }
			velocity += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			velocity *= 1f / (1f + drag * dt);
			if (!freezeRotation) angularVelocity += torque * dt;
			angularVelocity *= 1f / (1f + angularDrag * dt);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			force = torque = Vector3.zero;
			transform.position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			// The ground: nothing of the body goes below y = 0.
			float lowest = float.PositiveInfinity;
			foreach (Collider c in GetComponentsInChildren(typeof(Collider))) if (c.enabled && !c.isTrigger) lowest = Math.Min(lowest, c.Lowest());
			if (float.IsPositiveInfinity(lowest)) lowest = transform.position.y;
			if (lowest < 0) {
				transform.position += new Vector3(0, -lowest, 0);
				if (velocity.y < 0) velocity.y = 0;
			}
		}
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
		public Vector3 center;
		/// <summary>The box the stand-in tests, in the object's own space (a unit cube unless set).</summary>
		public Vector3 size = Vector3.one;
		public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r) return r; } return null; }
		}
		internal virtual float Lowest() { return bounds.min.y; }
		public bool Raycast(Ray ray, out RaycastHit hit, float distance) {
			float d; hit = default(RaycastHit);
			if (!bounds.IntersectRay(ray, out d) || d > distance) return false;
			// The normal is always the reverse of the ray direction, not the surface normal of the
			// box face that Unity would report.
			hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this, normal = -ray.direction };
			return true;
		}
	}
	public class BoxCollider : Collider {}
	public class SphereCollider : Collider {
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is tested as an axis-aligned box scaled on each axis by lossyScale, whereas
		/// Unity uses a true sphere sized by the largest scale axis.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), transform.lossyScale * radius * 2); } }
	}
	/// <summary>
	/// CharacterController here adds nothing to Collider, so Unity's Move, SimpleMove, isGrounded
	/// and the rest of its members are absent.
	/// </summary>
	public class CharacterController : Collider {
	}

	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }
	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelHit {
		public Vector3 point, normal, forwardDir, sidewaysDir;
		public float force, forwardSlip, sidewaysSlip;
		public Collider collider;
	}
	public class WheelCollider : Collider {
		public float radius = 0.5f, suspensionDistance = 0.3f, mass = 1;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve sidewaysFriction;
		Vector3 Bottom() { return transform.TransformPoint(center) - transform.up * (suspensionDistance + radius); }
		/// <summary>
		/// Grounding checks only the flat plane at y = 0 within 0.05, while Unity's wheel casts
		/// against any collider in the scene.
		/// </summary>
		public bool isGrounded { get { return enabled && Bottom().y <= 0.05f; } }
		internal override float Lowest() { return transform.TransformPoint(center).y - radius; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2); } }
		/// <summary>The contact with the flat ground: the slip is how fast the wheel slides sideways.</summary>
		public bool GetGroundHit(out WheelHit hit) {
			hit = default(WheelHit);
			if (!isGrounded) return false;
			Vector3 p = Bottom(); p.y = 0;
			Rigidbody rb = attachedRigidbody;
			Vector3 v = rb ? rb.velocity : Vector3.zero;
			hit.point = p; hit.normal = Vector3.up; hit.forwardDir = transform.forward; hit.sidewaysDir = transform.right;
			// Forward slip is fixed at 0 and sideways slip is just the body's sideways speed,
			// whereas Unity derives both from wheel rotation and contact.
			hit.sidewaysSlip = Vector3.Dot(v, transform.right);
			hit.forwardSlip = 0;
			// The force is the spring constant itself, or 0 with no rigidbody, not the suspension
			// force Unity computes from compression.
			hit.force = suspensionSpring.spring * (rb ? 1 : 0);
			return true;
		}
	}

	public class ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }
	public class Collision {
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public GameObject gameObject { get { return collider ? collider.gameObject : null; } }
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static readonly HashSet<Tuple<int, int>> ignoredLayers = new HashSet<Tuple<int, int>>();
		static readonly HashSet<Tuple<Collider, Collider>> ignoredPairs = new HashSet<Tuple<Collider, Collider>>();

		internal static void Reset() { gravity = new Vector3(0, -9.81f, 0); touching.Clear(); ignoredLayers.Clear(); ignoredPairs.Clear(); }
		/// <summary>
		/// Passing false does nothing here, while Unity turns collisions between the layers back
		/// on; IgnoreCollision below behaves the same way.
		/// </summary>
		public static void IgnoreLayerCollision(int a, int b, bool ignore) { if (ignore) { ignoredLayers.Add(Tuple.Create(a, b)); ignoredLayers.Add(Tuple.Create(b, a)); } }
		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) { if (ignore && a && b) { ignoredPairs.Add(Tuple.Create(a, b)); ignoredPairs.Add(Tuple.Create(b, a)); } }

		static List<Collider> Colliders() {
			return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled && !(c is WheelCollider)).ToList();
		}

		internal static void Step(float dt) {
			foreach (Rigidbody rb in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
				if (!rb.destroyed) rb.Integrate(dt);
			// Contacts: a rigidbody's collider against any other collider, by bounds overlap.
			List<Collider> all = Colliders();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			foreach (Collider a in all) {
				Rigidbody ra = a.attachedRigidbody;
				if (!ra) continue;
				foreach (Collider b in all) {
					if (a == b || b.attachedRigidbody == ra || (b.attachedRigidbody && System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b) < System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) && !b.isTrigger && !a.isTrigger)) continue;
					if (ignoredPairs.Contains(Tuple.Create(a, b)) || ignoredLayers.Contains(Tuple.Create(a.gameObject.layer, b.gameObject.layer))) continue;
					if (a.isTrigger && b.isTrigger) continue;
					if (a.bounds.Intersects(b.bounds)) now.Add(Tuple.Create(a, b));
				}
			}
			// Only Enter and Exit are sent; OnCollisionStay and OnTriggerStay never fire, unlike
			// Unity, which sends them every step while contact lasts.
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Contact(pair.Item1, pair.Item2, "Enter");
			foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Contact(pair.Item1, pair.Item2, "Exit");
			touching.Clear();
			foreach (var p in now) touching.Add(p);
		}

		static void Contact(Collider a, Collider b, string phase) {
			if (a.destroyed || b.destroyed) return;
			GameObject ga = a.attachedRigidbody ? a.attachedRigidbody.gameObject : a.gameObject, gb = b.attachedRigidbody ? b.attachedRigidbody.gameObject : b.gameObject;
			if (a.isTrigger || b.isTrigger) {
				Collider trigger = a.isTrigger ? a : b, other = a.isTrigger ? b : a;
				Engine.Send(trigger.gameObject, "OnTrigger" + phase, other, true);
				Engine.Send(ga == trigger.gameObject ? gb : ga, "OnTrigger" + phase, trigger, true);
				return;
			}
			Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			Vector3 rel = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero);
			Vector3 point = (a.bounds.center + b.bounds.center) * 0.5f;
			Engine.Send(ga, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = point, normal = (a.bounds.center - b.bounds.center).normalized, thisCollider = a, otherCollider = b } } }, true);
			Engine.Send(gb, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = -rel, contacts = new[] { new ContactPoint { point = point, normal = (b.bounds.center - a.bounds.center).normalized, thisCollider = b, otherCollider = a } } }, true);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
			hit = default(RaycastHit);
			bool found = false;
			Ray ray = new Ray(origin, direction);
			foreach (Collider c in Colliders()) {
				// Triggers are always skipped, whereas Unity 4 raycasts hit triggers by default.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			}
			return found;
		}
	}
}
