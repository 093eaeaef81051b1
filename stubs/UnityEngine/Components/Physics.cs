// Stand-in for UnityEngine's colliders and Rigidbody (engine not in the repository): no physics runs;
// forces change the body's velocities as on a unit mass over one frame (a force's lever about the
// body is left out) and nothing moves it.
namespace UnityEngine
{
	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			velocity += force * Time.deltaTime;
		}

		public void AddTorque(Vector3 torque) { angularVelocity += torque * Time.deltaTime; }
	}
}
