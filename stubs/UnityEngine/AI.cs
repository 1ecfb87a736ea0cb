// Stand-in for the Unity engine (UnityEngine.AI): an agent walks its transform straight toward its
// destination at its speed; the nav mesh is the whole floor.
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		private Vector3 m_destination;
		private bool m_hasPath;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120.0f;
		public float acceleration { get; set; } = 8.0f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }
		public Vector3 velocity { get; set; }

		public Vector3 destination
		{
			get { return m_destination; }
			set
			{
				m_destination = value;
				m_hasPath = true;
			}
		}

		public bool hasPath
		{
			get { return m_hasPath; }
		}

		public bool pathPending
		{
			get { return false; }
		}

		public float remainingDistance
		{
			get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0.0f; }
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_hasPath = false;
			velocity = Vector3.zero;
			return true;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			if (!m_hasPath || isStopped)
			{
				return;
			}
			float remaining = remainingDistance;
			if (remaining <= stoppingDistance)
			{
				m_hasPath = remaining > 0.0f && stoppingDistance > 0.0f;
				velocity = Vector3.zero;
				return;
			}
			Vector3 direction = (m_destination - transform.position) / remaining;
			float step = System.Math.Min(speed * deltaTime, remaining - stoppingDistance);
			transform.position += direction * step;
			velocity = direction * speed;
			if (direction.x != 0.0f || direction.z != 0.0f)
			{
				transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0.0f, direction.z));
			}
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public static class NavMesh
	{
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}
}
