// Stand-in for the game engine's renderer, audio and immediate-mode GUI (UnityEngine 4.x). Nothing is
// drawn and nothing is heard: a sound that plays prints "[sound] NAME", and a text field takes the
// text the host types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public void SetColor(string propertyName, Color color) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds bounds { get; set; }
    }

    public class Collider : Component
    {
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public float pitch = 1f;

        public void Play()
        {
            Console.WriteLine("[sound] " + name + (pitch != 1f ? " pitch " + pitch.ToString("0.00") : ""));
        }

        public void Stop() { }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin : Object
    {
        public Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        public GUIStyle GetStyle(string styleName) { return styles[styleName]; }
    }

    public enum EventType { Repaint, keyDown }

    public class Event
    {
        /// <summary>Set by the host for the frame: a key press, or a repaint.</summary>
        public static Event current = new Event();
        public EventType type;
        public char character;
    }

    public static class GUI
    {
        public static GUISkin skin;
        /// <summary>The text of each field drawn this frame, for the host to show.</summary>
        public static List<string> textFields = new List<string>();

        /// <summary>Takes the frame's typed text, up to maxLength characters.</summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            text += Input.inputString;
            textFields.Add(text = (text.Length > maxLength ? text.Substring(0, maxLength) : text));
            return text;
        }
    }
}
