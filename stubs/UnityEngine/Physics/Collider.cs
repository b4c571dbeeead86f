// Stand-in for UnityEngine (Unity is not rebuilt here): colliders as plain shapes with world-space bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
        internal Rigidbody Body => GetComponentInParent<Rigidbody>();

        // Axis-aligned box around the local shape box, carried through the transform.
        public Bounds bounds
        {
            // Disabled colliders and inactive objects still get a full box here. Unity returns an
            // empty bounding box for them.
            get
            {
                Vector3 c = LocalCenter, h = LocalSize * 0.5f;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + Vector3.Scale(h, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1; // 0 = x, 1 = y, 2 = z
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize
        {
            get { var s = Vector3.one * (radius * 2f); s[direction] = Mathf.Max(height, radius * 2f); return s; }
        }
    }

    public class TerrainCollider : Collider { }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction, staticFriction, bounciness;
    }

    public class Collision
    {
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        internal Collision(Collider other) { collider = other; }
    }
}
