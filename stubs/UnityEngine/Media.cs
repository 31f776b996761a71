// Stand-in for the Unity engine: GUI draws are recorded for the host to print, sounds print a
// line when played (and stopped), and animations only keep their clips and settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    /// <summary>One thing drawn by OnGUI this frame: a text or a texture, its rectangle and turn.</summary>
    public class GUIDraw {
        public string text;
        public Texture texture;
        public Rect rect;
        public float angle;
        public Vector2 pivot;

        public override string ToString() {
            string what = texture != null ? "texture " + texture.name : "\"" + text + "\"";
            string at = string.Format(CultureInfo.InvariantCulture, " at ({0:F0},{1:F0} {2:F0}x{3:F0})", rect.x, rect.y, rect.width, rect.height);
            return what + at + (angle != 0 ? string.Format(CultureInfo.InvariantCulture, " turned {0:F1}", angle) : "");
        }
    }

    public enum EventType { Repaint, Layout }

    /// <summary>The GUI event that the current OnGUI call handles.</summary>
    public class Event {
        public static Event current { get; internal set; }
        public EventType type { get; internal set; }
    }

    /// <summary>Records draws in the repaint pass only, as only that pass reaches the screen.</summary>
    public static class GUI {
        public static readonly List<GUIDraw> drawn = new List<GUIDraw>();

        public static void Label(Rect position, string text) {
            if (Event.current.type == EventType.Repaint) {
                drawn.Add(new GUIDraw { text = text, rect = position, angle = GUIUtility.angle, pivot = GUIUtility.pivot });
            }
        }

        public static void DrawTexture(Rect position, Texture image) {
            if (Event.current.type == EventType.Repaint) {
                drawn.Add(new GUIDraw { texture = image, rect = position, angle = GUIUtility.angle, pivot = GUIUtility.pivot });
            }
        }
    }

    public static class GUIUtility {
        internal static float angle;
        internal static Vector2 pivot;

        /// <summary>Turns what is drawn after it in the same OnGUI call; the host resets it for each call.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
            GUIUtility.angle += angle;
            pivot = pivotPoint;
        }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Component {
        public float volume = 1;
        public bool loop;
        public AudioClip clip;

        public void Play() { Console.WriteLine("[audio] play " + (clip == null ? "(no clip)" : clip.name) + (loop ? " (loop)" : "")); }
        public void Stop() { Console.WriteLine("[audio] stop " + (clip == null ? "(no clip)" : clip.name)); }
    }

    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object {
    }

    public class AnimationState {
        public string name;
        public WrapMode wrapMode;
        public float speed = 1;
    }

    public class Animation : Component, IEnumerable {
        readonly List<AnimationState> _states = new List<AnimationState>();

        public void AddClip(AnimationClip clip, string newName) { _states.Add(new AnimationState { name = newName }); }

        public bool Play(string animation) { return this[animation] != null; }

        public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return _states.GetEnumerator(); }
    }
}
