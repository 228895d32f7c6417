// A plain stand-in for the Unity engine (see README): physics kept plain. A collider is a box at its transform's
// position, the size of its transform's scale; bodies move by their velocity; rays go straight down from the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal bool Overlaps(Collider other)
        {
            Vector3 a = transform.position, b = other.transform.position, sa = transform.localScale, sb = other.transform.localScale;
            return Math.Abs(a.x - b.x) * 2 < Math.Abs(sa.x) + Math.Abs(sb.x)
                && Math.Abs(a.y - b.y) * 2 < Math.Abs(sa.y) + Math.Abs(sb.y)
                && Math.Abs(a.z - b.z) * 2 < Math.Abs(sa.z) + Math.Abs(sb.z);
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        /// <summary>
        /// useGravity is never read in this stub, so bodies keep their velocity and never fall,
        /// unlike Unity, which pulls a body down every physics step while useGravity is set.
        /// </summary>
        public bool useGravity = true;
        public Vector3 velocity;

        public void AddForce(Vector3 force) => velocity += force * (Engine.FixedStep / mass);
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Vector3 impulse;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Ray(Vector3 origin) { this.origin = origin; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera looks straight down from its height: screen x, y is world x, z.</summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(new Vector3(position.x, transform.position.y, position.y));
    }

    public static class Physics
    {
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Engine.Active<Collider>().Where(c => c.enabled).ToList();

        /// <summary>Hits the highest box under the ray, on a layer of the mask, within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            var best = float.MaxValue;
            foreach (var c in Colliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0))
            {
                Vector3 p = c.transform.position, s = c.transform.localScale;
                float top = p.y + Math.Abs(s.y) / 2, distance = ray.origin.y - top;
                if (Math.Abs(ray.origin.x - p.x) * 2 <= Math.Abs(s.x) && Math.Abs(ray.origin.z - p.z) * 2 <= Math.Abs(s.z)
                    && distance >= 0 && distance <= maxDistance && distance < best)
                {
                    best = distance;
                    hit = new RaycastHit { point = new Vector3(ray.origin.x, top, ray.origin.z), collider = c };
                }
            }
            return hit.collider != null;
        }

        /// <summary>Moves the bodies and agents, then sends the trigger and collision messages of the step.</summary>
        internal static void Simulate(float dt)
        {
            // Bodies move straight through each other here, while Unity pushes non-trigger
            // colliders apart so they don't stay overlapping.
            foreach (var body in Engine.Active<Rigidbody>()) body.transform.position += body.velocity * dt;
            foreach (var agent in Engine.Active<AI.NavMeshAgent>().Where(a => a.enabled)) agent.Move(dt);
            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    var before = touching.Contains((a, b));
                    now.Add((a, b));
                    // Trigger messages need no Rigidbody here, and OnTriggerExit, OnCollisionStay
                    // and OnCollisionExit are never sent, unlike Unity, which needs a Rigidbody on
                    // one side and sends all three.
                    if (a.isTrigger || b.isTrigger)
                    {
                        var message = before ? "OnTriggerStay" : "OnTriggerEnter";
                        a.gameObject.SendMessage(message, b);
                        b.gameObject.SendMessage(message, a);
                    }
                    else if (!before)
                    {
                        Rigidbody ra = a.GetComponent<Rigidbody>(), rb = b.GetComponent<Rigidbody>();
                        if (ra == null && rb == null) continue;
                        var mass = Math.Min(ra?.mass ?? float.MaxValue, rb?.mass ?? float.MaxValue);
                        var relative = (rb?.velocity ?? Vector3.zero) - (ra?.velocity ?? Vector3.zero);
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b, impulse = relative * mass });
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a, impulse = relative * -mass });
                    }
                }
            touching = now;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 _destination;
        bool hasDestination, stopped;

        public Vector3 destination { get => _destination; set { _destination = value; hasDestination = true; } }
        public void Stop() => stopped = true;

        /// <summary>Goes straight toward the destination at its speed.</summary>
        internal void Move(float dt)
        {
            if (!hasDestination || stopped) return;
            var way = _destination - transform.position;
            transform.position = way.magnitude <= speed * dt ? _destination : transform.position + way * (speed * dt / way.magnitude);
        }
    }
}
