// Stand-in for UnityEngine (Unity is not rebuilt here): ray/sphere casts against collider bounds, moving bodies kept out of solid colliders, and trigger/contact messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static partial class Physics
    {
        const int DefaultRaycastLayers = ~4; // all but "Ignore Raycast"
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
            Cast(origin, direction, 0f, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask);
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) =>
            Cast(ray.origin, ray.direction, radius, out _, maxDistance, layerMask);
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Live(layerMask, false).Where(c => (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        public static void IgnoreCollision(Collider collider1, Collider collider2) => ignored.Add(Key(collider1, collider2));

        static (Collider, Collider) Key(Collider a, Collider b) =>
            System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) <= System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a);

        static Collider[] Live(int mask, bool triggers) => Object.FindObjectsOfType<Collider>()
            .Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)).ToArray();

        // Nearest entry of a ray, or of a sphere swept along it, into non-trigger collider bounds
        // (the bounds grown by the radius). Shapes the cast starts inside are not hit.
        static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask)
        {
            hit = default; d = d.normalized; bool any = false;
            foreach (var c in Live(mask, false))
            {
                Bounds b = c.bounds; b.Expand(r * 2f);
                float near = float.NegativeInfinity, far = float.PositiveInfinity; int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0f) { if (o[i] < b.min[i] || o[i] > b.max[i]) far = float.NegativeInfinity; continue; }
                    float t0 = (b.min[i] - o[i]) / d[i], t1 = (b.max[i] - o[i]) / d[i];
                    if (t0 > t1) (t0, t1) = (t1, t0);
                    if (t0 > near) { near = t0; axis = i; }
                    far = Mathf.Min(far, t1);
                }
                if (near < 0f || near > far || near > max) continue;
                max = near; any = true;
                var n = Vector3.zero; n[axis] = -Mathf.Sign(d[axis]);
                hit = new RaycastHit { collider = c, distance = near, normal = n, point = o + d * near - n * r };
            }
            return any;
        }

        // One fixed step: move bodies, keeping each moving one out of solid colliders, then message
        // overlapping pairs of colliders that do not share a body (a pair needs a body on at least one side).
        static partial void StepImpl()
        {
            var solids = Live(~0, false);
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step(Time.fixedDeltaTime);
                if (!body.isKinematic) Separate(body, solids);
            }
            var cols = Live(~0, true);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    var k = Key(cols[i], cols[j]);
                    if (cols[i].Body == cols[j].Body || ignored.Contains(k) || !cols[i].bounds.Intersects(cols[j].bounds)) continue;
                    now.Add(k);
                    bool was = touching.Contains(k);
                    if (k.Item1.isTrigger || k.Item2.isTrigger) Send(k, was ? "OnTriggerStay" : "OnTriggerEnter");
                    else if (!was) { Tell(k.Item1, "OnCollisionEnter", new Collision(k.Item2)); Tell(k.Item2, "OnCollisionEnter", new Collision(k.Item1)); }
                }
            foreach (var k in touching)
                if (!now.Contains(k) && (k.Item1.isTrigger || k.Item2.isTrigger)) Send(k, "OnTriggerExit");
            touching = now;
        }

        // Pushes the body out of each solid (non-trigger) collider that its own solid colliders overlap,
        // by the shortest move along one axis that parts the bounds; bounds that only touch are left as they are.
        static void Separate(Rigidbody body, Collider[] solids)
        {
            foreach (var c in solids.Where(c => c.Body == body))
                foreach (var o in solids)
                {
                    if (o.Body == body || ignored.Contains(Key(c, o))) continue;
                    Bounds a = c.bounds, b = o.bounds;
                    var push = Vector3.zero; float least = float.PositiveInfinity;
                    for (int i = 0; i < 3 && least > 0f; i++)
                    {
                        float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                        if (Mathf.Min(up, down) >= least) continue;
                        least = Mathf.Min(up, down); push = Vector3.zero; push[i] = up < down ? up : -down;
                    }
                    if (least > 0f) body.transform.position += push;
                }
        }

        static void Send((Collider, Collider) k, string message) { Tell(k.Item1, message, k.Item2); Tell(k.Item2, message, k.Item1); }

        // To the collider's object, and to its body's object when that is another one.
        static void Tell(Collider c, string message, object arg)
        {
            if (c == null) return;
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var body = c.Body;
            if (body != null && body.gameObject != c.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
