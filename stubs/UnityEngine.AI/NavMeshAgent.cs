// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: walks its transform straight toward the destination (no navmesh).
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public Vector3 velocity { get; private set; }
		public bool isOnOffMeshLink { get { return false; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destination) : 0; } }
		Vector3 destination;
		bool hasPath;

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			// Always true here; Unity's agent returns false when the destination request fails.
			return true;
		}

		void Update()
		{
			if (!hasPath) return;
			Vector3 p = transform.position;
			Vector3 next = Vector3.MoveTowards(p, destination, speed * Time.deltaTime);
			velocity = (next - p) / Time.deltaTime;
			transform.position = next;
		}
	}
}
