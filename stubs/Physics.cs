// Stand-in for UnityEngine's physics, plain: Rigidbody falls under gravity and stops on the height
// of the object tagged "Ground"; a SphereCollider trigger tells its behaviours when another
// collider starts to overlap it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
                velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static void SendAll(GameObject target, string method, object arg)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
                b.Send(method, arg);
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            GameObject ground = Engine.objects.FirstOrDefault(o => o.tag == "Ground" && o.activeInHierarchy);
            // Bodies here collide only with the height of the Ground-tagged object and stop dead
            // there, and only the falling body hears OnCollisionEnter; Unity collides with every
            // collider and tells both objects.
            foreach (Rigidbody rb in Engine.Live<Rigidbody>().Where(rb => !rb.isKinematic))
            {
                if (rb.useGravity)
                    rb.velocity += gravity * dt;
                Vector3 position = rb.transform.position;
                bool above = ground && position.y > ground.transform.position.y;
                position += rb.velocity * dt;
                bool landed = ground && position.y <= ground.transform.position.y;
                if (landed)
                    position.y = ground.transform.position.y;
                rb.transform.position = position;
                if (landed)
                {
                    rb.velocity = Vector3.zero;
                    if (above)
                        SendAll(rb.gameObject, "OnCollisionEnter", new Collision { gameObject = ground });
                }
            }

            List<SphereCollider> colliders = Engine.Live<SphereCollider>();
            // Unlike Unity, no Rigidbody is required, only the trigger's own object hears
            // OnTriggerEnter, and no OnTriggerExit is ever sent.
            foreach (SphereCollider trigger in colliders.Where(c => c.isTrigger))
                foreach (SphereCollider other in colliders.Where(c => c.gameObject != trigger.gameObject))
                {
                    if (Vector3.Distance(trigger.transform.position, other.transform.position) >= trigger.radius + other.radius)
                        touching.Remove((trigger, other));
                    else if (touching.Add((trigger, other)))
                        SendAll(trigger.gameObject, "OnTriggerEnter", other);
                }
        }
    }
}
