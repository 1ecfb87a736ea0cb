// Stand-in for the Unity engine: raycasts and sphere overlaps against the enabled box and sphere
// colliders of active objects, and rigidbodies with velocity, simple gravity and a floor at y = 0.
// No other physics.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// The world-space box around the collider; a collider with no shape is a point at its position.
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		// Distance along the ray to the collider, or infinity.
		internal virtual float Intersect(Ray ray)
		{
			return float.PositiveInfinity;
		}

		// Distance from the point to the collider: 0 inside or on its surface, infinity if it has no shape.
		internal virtual float DistanceTo(Vector3 point)
		{
			return float.PositiveInfinity;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get { return transform.TransformBounds(new Bounds(center, size)); }
		}

		internal override float Intersect(Ray ray)
		{
			Vector3 origin = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - center - origin;
			float near = 0.0f, far = float.PositiveInfinity;
			float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z }, h = { size.x / 2, size.y / 2, size.z / 2 };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (Math.Abs(o[i]) > h[i])
					{
						return float.PositiveInfinity;
					}
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
				{
					return float.PositiveInfinity;
				}
			}
			return near;
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 local = transform.InverseTransformPoint(point) - center;
			Vector3 half = size / 2;
			Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			return closest == local ? 0.0f : Vector3.Distance(transform.TransformPoint(closest + center), point);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * worldRadius)); }
		}

		// The radius in world units: scaled by the largest axis of the scale, as Unity.
		private float worldRadius
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
			}
		}

		internal override float Intersect(Ray ray)
		{
			float r = worldRadius;
			Vector3 m = ray.origin - transform.TransformPoint(center);
			float b = Vector3.Dot(m, ray.direction), c = m.sqrMagnitude - r * r;
			if (c > 0 && b > 0)
			{
				return float.PositiveInfinity;
			}
			float discriminant = b * b - c;
			return discriminant < 0 ? float.PositiveInfinity : Math.Max(0.0f, -b - (float)Math.Sqrt(discriminant));
		}

		internal override float DistanceTo(Vector3 point)
		{
			return Math.Max(0.0f, Vector3.Distance(transform.TransformPoint(center), point) - worldRadius);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class Physics
	{
		// A collider that contains the ray's origin is not hit, as Unity.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0 || collider.DistanceTo(ray.origin) <= 0.0f)
				{
					continue;
				}
				float distance = collider.Intersect(ray);
				if (distance <= maxDistance && distance < hitInfo.distance)
				{
					hitInfo = new RaycastHit { collider = collider, point = ray.GetPoint(distance), distance = distance };
				}
			}
			return hitInfo.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, ~0);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, ~0);
		}

		// Unlimited distance, all layers.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, ~0);
		}

		// Fills results with the colliders within the radius of the position, up to its length; returns how many.
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
		{
			int count = 0;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (count == results.Length)
				{
					break;
				}
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0 && collider.DistanceTo(position) <= radius)
				{
					results[count++] = collider;
				}
			}
			return count;
		}

		// Nothing collides here but rigidbodies with the floor.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
		}
	}

	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
	}

	public class Rigidbody : Component
	{
		private const float GRAVITY = -9.81f;
		private const float FLOOR_FRICTION = 5.0f;

		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode)
		{
			velocity += transform.rotation * force;
		}

		// Spin is not simulated.
		public void AddRelativeTorque(Vector3 torque, ForceMode mode)
		{
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (isKinematic)
			{
				return;
			}
			if (useGravity)
			{
				velocity += new Vector3(0, GRAVITY * deltaTime, 0);
			}
			Vector3 position = transform.position + velocity * deltaTime;
			if (position.y < 0.0f)
			{
				Vector3 impact = velocity;
				position.y = 0.0f;
				velocity = new Vector3(velocity.x, 0.0f, velocity.z);
				if (impact.y < 0.0f)
				{
					foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
					{
						Engine.Send(b, "OnCollisionEnter", new Collision { relativeVelocity = impact });
					}
				}
			}
			if (position.y <= 0.0f)
			{
				velocity *= Math.Max(0.0f, 1.0f - FLOOR_FRICTION * deltaTime);
			}
			transform.position = position;
		}
	}
}
