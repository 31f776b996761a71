// Stand-in for the Unity engine: plain physics. Colliders have no shape here; the host's frame
// loop counts two objects as touching when they are less than 0.5 apart (see Host).
using System;

namespace UnityEngine {
    public class Collider : Component {
        public bool isTrigger;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class CapsuleCollider : Collider {
        public Vector3 center;
        public float height = 2;
    }

    public class Collision {
        public readonly GameObject gameObject;

        public Collision(GameObject gameObject) { this.gameObject = gameObject; }
    }

    public class Rigidbody : Component {
        public float mass = 1;
        public Vector3 velocity;

        /// <summary>A force applied over one 0.02 s physics step.</summary>
        public void AddForce(Vector3 force) { velocity += force / mass * 0.02f; }

        /// <summary>Gravity moves the local height, which stops at 0.</summary>
        internal void Fall(float seconds) {
            velocity.y -= 9.81f * seconds;
            Vector3 p = transform.localPosition + velocity * seconds;
            if (p.y <= 0) {
                p.y = 0;
                velocity = Vector3.zero;
            }
            transform.localPosition = p;
        }
    }
}
