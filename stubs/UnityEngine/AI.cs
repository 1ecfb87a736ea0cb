// Stand-in for the Unity engine (UnityEngine.AI): an agent walks its transform straight toward its
// destination at its speed, and logs where it heads; the nav mesh is the whole floor (y = 0), so
// destinations and warps land on it. Obstacles only hold their size.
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
		public float radius { get; set; } = 0.5f;
		public bool isStopped { get; set; }
		public Vector3 velocity { get; set; }

		public Vector3 destination
		{
			get { return m_destination; }
			set
			{
				m_destination = new Vector3(value.x, 0.0f, value.z);
				m_hasPath = true;
				Debug.LogFormat("{0}: heads for {1}", transform.root.name, m_destination);
			}
		}

		// Paths are straight lines, found at once.
		public bool pathPending
		{
			get { return false; }
		}

		public bool hasPath
		{
			get { return m_hasPath; }
		}

		public float remainingDistance
		{
			get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0.0f; }
		}

		// Moves the agent to the point on the floor under the position, dropping its path.
		public bool Warp(Vector3 newPosition)
		{
			transform.position = new Vector3(newPosition.x, 0.0f, newPosition.z);
			m_hasPath = false;
			velocity = Vector3.zero;
			return true;
		}

		// Walks into the stopping distance, then stops; the path ends where the destination is reached.
		internal override void EngineUpdate(float deltaTime)
		{
			if (!m_hasPath || isStopped)
			{
				velocity = Vector3.zero;
				return;
			}
			float remaining = remainingDistance;
			if (remaining <= stoppingDistance)
			{
				velocity = Vector3.zero;
				m_hasPath = remaining > 0.001f;
				return;
			}
			Vector3 direction = (m_destination - transform.position) / remaining;
			transform.position += direction * System.Math.Min(speed * deltaTime, remaining);
			velocity = direction * speed;
			if (direction.x != 0.0f || direction.z != 0.0f)
			{
				transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0.0f, direction.z));
			}
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public float radius { get; set; } = 0.5f;
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}
}
