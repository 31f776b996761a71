// Stand-in for the Unity engine: objects, components and transforms of the one scene the host
// runs. A child's rotation is its own; only its position follows the parent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        protected virtual Object Copy() { return (Object)MemberwiseClone(); }

        /// <summary>A GameObject is copied into the scene with a copy of each component.</summary>
        public static Object Instantiate(Object original) {
            GameObject source = original as GameObject;
            if (source == null) {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Only the root object is copied; unlike Unity, the source's children are left out of
            // the copy.
            GameObject go = new GameObject(source.name + "(Clone)");
            go.active = source.active;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.eulerAngles = source.transform.eulerAngles;
            foreach (Component c in source.components) {
                go.Attach((Component)c.Copy());
            }
            return go;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            if (obj != null) {
                Host.destroying.Add(obj);
            }
        }

        public static Object FindObjectOfType(Type type) {
            foreach (GameObject go in Host.LiveObjects()) {
                foreach (Component c in go.components) {
                    if (type.IsInstanceOfType(c)) {
                        return c;
                    }
                }
            }
            return null;
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object {
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene = true;

        public GameObject(string name) {
            this.name = name;
            transform.gameObject = this;
            Host.objects.Add(this);
        }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// This only flips the flag; Unity also sends OnDisable or OnEnable to the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T();
            Attach(c);
            return c;
        }

        /// <summary>
        /// Here Awake runs even when the object is inactive; Unity waits until the object is first
        /// active.
        /// </summary>
        internal void Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            if (inScene) {
                Host.Call(c, "Awake");
            }
        }

        public T GetComponent<T>() where T : class {
            foreach (Component c in components) {
                if (c is T) {
                    return c as T;
                }
            }
            return null;
        }

        public Animation animation { get { return GetComponent<Animation>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
    }

    public class Transform : Component {
        Vector3 _local, _euler;

        /// <summary>Set the parent first, then localPosition.</summary>
        public Transform parent { get; set; }
        public Vector3 localPosition { get { return _local; } set { _local = value; } }
        public Quaternion rotation { get { return Quaternion.Euler(_euler); } }

        public Vector3 position {
            get { return parent == null ? _local : parent.position + parent.rotation * _local; }
            set { _local = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        /// <summary>Each angle is kept in 0 to 360, as Unity reads them back.</summary>
        public Vector3 eulerAngles {
            get { return _euler; }
            set { _euler = new Vector3(Mathf.Repeat(value.x, 360), Mathf.Repeat(value.y, 360), Mathf.Repeat(value.z, 360)); }
        }

        /// <summary>Setting a zero vector leaves the rotation as it is.</summary>
        public Vector3 forward {
            get { return rotation * new Vector3(0, 0, 1); }
            set { Face(value); }
        }

        public void LookAt(Transform target) { Face(target.position - position); }

        void Face(Vector3 d) {
            if (d.magnitude == 0) {
                return;
            }
            double flat = Math.Sqrt(d.x * d.x + d.z * d.z);
            eulerAngles = new Vector3((float)(Math.Atan2(-d.y, flat) * 180 / Math.PI), (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
        }
    }

    public class MonoBehaviour : Component {
        internal bool started;

        /// <summary>Runs to the first yield now; the host resumes it after each WaitForSeconds.</summary>
        public void StartCoroutine(IEnumerator routine) { Host.Resume(this, routine); }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    public class Camera : Component {
        /// <summary>
        /// This returns the first Camera found, whatever its tag; Unity's main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
    }
}
