// Stands in for the Unity engine: time, screen, stored values, input, device, GUI, sound and
// effects. The host (the example, the tests) sets what the engine or a device would.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
    }

    public static class Screen
    {
        public static int width;
        public static int height;
    }

    // An in-memory store; a missing key gives 0.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public static float GetFloat(string key)
        {
            float value;
            return values.TryGetValue(key, out value) ? value : 0;
        }

        public static int GetInt(string key)
        {
            return (int)GetFloat(key);
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        public static readonly List<string> keys = new List<string>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 acceleration;

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static bool GetKey(string name)
        {
            return keys.Contains(name);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem = RuntimeInformation.OSDescription;
    }

    public class Texture
    {
    }

    // Blank: no art is made.
    public class Texture2D : Texture
    {
    }

    public static class GUI
    {
        // What was drawn this frame, with the rotation in force; the host clears it.
        public static readonly List<(Texture texture, float angle)> drawn = new List<(Texture, float)>();
        public static float rotation;

        public static void DrawTexture(Rect position, Texture image)
        {
            drawn.Add((image, rotation));
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            GUI.rotation += angle;
        }
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
    }
}
