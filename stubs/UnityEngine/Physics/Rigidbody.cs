// Stand-in for UnityEngine (Unity is not rebuilt here): a body moved by its velocities (unit mass, no gravity).
namespace UnityEngine
{
    public enum ForceMode { VelocityChange = 2 }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;

        public void AddTorque(Vector3 torque) => angularVelocity += torque * Time.fixedDeltaTime;

        /// <summary>
        /// useGravity is never read, so nothing falls. Unity adds gravity every physics step to a
        /// non-kinematic body with useGravity set.
        /// </summary>
        internal void Step(float dt)
        {
            if (isKinematic) return;
            for (int i = 0; i < 3; i++)
                if (((int)constraints & (2 << i)) != 0) velocity[i] = 0f;
            transform.position += velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezeRotation) == 0 && angularVelocity != Vector3.zero)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }
}
