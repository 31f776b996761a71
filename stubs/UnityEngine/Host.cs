// Stand-in for the Unity engine: the frame loop the host drives, and time, input, random
// numbers, resources, screen, saved settings and log. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// What Unity's player loop does for one frame: Start, Update, coroutines, contacts, OnGUI (a
    /// layout pass, then a repaint pass) and destroys, for active objects in the scene only.
    /// </summary>
    public static class Host {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static double now;
        static readonly List<(MonoBehaviour owner, IEnumerator routine, double wakeAt)> waiting = new List<(MonoBehaviour, IEnumerator, double)>();
        static readonly HashSet<KeyValuePair<Rigidbody, Collider>> touching = new HashSet<KeyValuePair<Rigidbody, Collider>>();

        /// <summary>Empties the scene and sets the clock to 0; saved settings stay.</summary>
        public static void Reset() {
            objects.Clear();
            destroying.Clear();
            waiting.Clear();
            touching.Clear();
            now = 0;
            Time.deltaTime = 0;
            GUI.drawn.Clear();
            Input.SetTouches();
        }

        /// <summary>Keeps go out of the scene: it gets no calls until Instantiate copies it.</summary>
        public static void MakePrefab(GameObject go) {
            go.inScene = false;
            objects.Remove(go);
        }

        public static void Frame(float seconds) {
            Time.deltaTime = seconds;
            now += seconds;
            GUI.drawn.Clear();

            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour m in scripts) {
                if (!m.started) {
                    m.started = true;
                    Call(m, "Start");
                }
            }
            foreach (MonoBehaviour m in scripts) {
                if (m.gameObject.activeInHierarchy) {
                    Call(m, "Update");
                }
            }
            foreach (var wait in waiting.ToArray()) {
                if (now >= wait.wakeAt - 1e-6) {
                    waiting.Remove(wait);
                    Resume(wait.owner, wait.routine);
                }
            }
            Contacts();
            foreach (EventType type in new[] { EventType.Layout, EventType.Repaint }) {
                Event.current = new Event { type = type };
                foreach (MonoBehaviour m in Scripts()) {
                    if (m.started) {
                        GUIUtility.angle = 0;
                        Call(m, "OnGUI");
                    }
                }
            }

            foreach (Object o in destroying) {
                o.destroyed = true;
                if (o is GameObject) {
                    objects.Remove((GameObject)o);
                } else if (o is Component) {
                    ((Component)o).gameObject.components.Remove((Component)o);
                }
            }
            destroying.Clear();
            // Here a touch lasts exactly one frame; in Unity, a finger still held down keeps
            // reporting a touch, as Stationary or Moved, on later frames.
            Input.SetTouches();
        }

        internal static List<GameObject> LiveObjects() {
            return objects.FindAll(go => go.activeInHierarchy);
        }

        static List<MonoBehaviour> Scripts() {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects()) {
                foreach (Component c in go.components) {
                    if (c is MonoBehaviour) {
                        list.Add((MonoBehaviour)c);
                    }
                }
            }
            return list;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
            if (owner.gameObject.destroyed || !routine.MoveNext()) {
                return;
            }
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            waiting.Add((owner, routine, now + (wait == null ? 1e-3 : wait.seconds)));
        }

        /// <summary>Calls a script's message method, public or private, if it has one.</summary>
        internal static void Call(object target, string method, params object[] args) {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
            }
        }

        /// <summary>
        /// Moves each Rigidbody, then lets it touch every other object with a collider less than 0.5
        /// away; a new touch sends OnTriggerEnter or OnCollisionEnter to the Rigidbody's scripts.
        /// </summary>
        static void Contacts() {
            List<GameObject> live = LiveObjects();
            foreach (GameObject go in live) {
                Rigidbody body = go.rigidbody;
                if (body == null) {
                    continue;
                }
                body.Fall(Time.deltaTime);
                foreach (GameObject other in live) {
                    Collider col = other.GetComponent<Collider>();
                    if (other == go || col == null) {
                        continue;
                    }
                    KeyValuePair<Rigidbody, Collider> pair = new KeyValuePair<Rigidbody, Collider>(body, col);
                    // Contact is judged by centre distance alone, ignoring collider size and
                    // shape, and only the Rigidbody's own scripts get the message; Unity sends
                    // OnTriggerEnter and OnCollisionEnter to both objects.
                    if (Vector3.Distance(go.transform.position, other.transform.position) >= 0.5f) {
                        touching.Remove(pair);
                    } else if (touching.Add(pair)) {
                        foreach (Component c in go.components.ToArray()) {
                            if (!(c is MonoBehaviour)) {
                                continue;
                            }
                            if (col.isTrigger) {
                                Call(c, "OnTriggerEnter", col);
                            } else {
                                Call(c, "OnCollisionEnter", new Collision(other));
                            }
                        }
                    }
                }
            }
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)Host.now; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input {
        static Touch[] _touches = new Touch[0];

        public static int touchCount { get { return _touches.Length; } }
        public static Touch GetTouch(int index) { return _touches[index]; }

        /// <summary>The host sets the touches of the next frame; they are cleared after it.</summary>
        public static void SetTouches(params Touch[] touches) { _touches = touches; }
    }

    public static class Random {
        static System.Random _generator = new System.Random();

        /// <summary>
        /// A given seed yields System.Random's sequence, not the numbers Unity's generator gives
        /// for the same seed.
        /// </summary>
        public static int seed { set { _generator = new System.Random(value); } }

        /// <summary>min inclusive, max exclusive; equal bounds give min, reversed ones are swapped.</summary>
        public static int Range(int min, int max) {
            if (min > max) {
                int t = min;
                min = max;
                max = t;
            }
            return min == max ? min : _generator.Next(min, max);
        }
    }

    /// <summary>Reads the Resources folder beside the program: .txt, .png (size only) and .wav.</summary>
    public static class Resources {
        public static Object Load(string path) {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, name + ".*")) {
                switch (Path.GetExtension(file)) {
                    case ".txt":
                        return new TextAsset { name = name, text = File.ReadAllText(file) };
                    case ".png":
                        byte[] b = File.ReadAllBytes(file);
                        // Width and height are read from the PNG header bytes at 16 and 20,
                        // big-endian, and pixels are never decoded, so every colour reads as zero,
                        // unlike a Unity texture loaded from an image.
                        return new Texture2D(BigEndian(b, 16), BigEndian(b, 20), false) { name = name };
                    case ".wav":
                        return new AudioClip { name = name };
                }
            }
            return null;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    public class TextAsset : Object {
        public string text;

        public override string ToString() { return text; }
    }

    public class Texture : Object {
        public int width, height;
    }

    public class Texture2D : Texture {
        Color[][] _levels;

        /// <summary>Made with a full chain of mip levels, as Unity does by default.</summary>
        public Texture2D(int width, int height) : this(width, height, true) {
        }

        internal Texture2D(int width, int height, bool mipChain) {
            this.width = width;
            this.height = height;
            int count = 1;
            while (mipChain && (Math.Max(width, height) >> count) > 0) {
                count++;
            }
            _levels = new Color[count][];
            for (int i = 0; i < count; i++) {
                _levels[i] = new Color[Math.Max(1, width >> i) * Math.Max(1, height >> i)];
            }
        }

        public int mipmapCount { get { return _levels.Length; } }
        public Color[] GetPixels(int miplevel) { return (Color[])_levels[miplevel].Clone(); }
        public void SetPixels(Color[] colors, int miplevel) { colors.CopyTo(_levels[miplevel], 0); }
        /// <summary>
        /// This does nothing because the pixels are already stored; Unity's Apply also rebuilds the
        /// lower mip levels from level 0 by default, and this skips that step.
        /// </summary>
        public void Apply() { }

        protected override Object Copy() {
            Texture2D t = (Texture2D)base.Copy();
            t._levels = Array.ConvertAll(_levels, l => (Color[])l.Clone());
            return t;
        }
    }

    public static class Screen {
        /// <summary>
        /// The size is fixed at 768 by 1280, whereas Unity reports the real display or window size.
        /// </summary>
        public static int width = 768;
        public static int height = 1280;
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs {
        static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) {
            int value;
            return _ints.TryGetValue(key, out value) ? value : defaultValue;
        }
        public static void SetInt(string key, int value) { _ints[key] = value; }
        public static void DeleteAll() { _ints.Clear(); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
    }

    public static class Gizmos {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
