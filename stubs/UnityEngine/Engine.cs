// Stand-in for Unity: input that the host sets for one frame, time, sound, animation, settings,
// logging and the application.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Six keys only, where Unity's KeyCode covers every key with fixed numeric values.
    /// </summary>
    public enum KeyCode
    {
        H,
        M,
        N,
        Q,
        S,
        Z,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseDown;
        private static bool mouseUp;

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 can report a press here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        // The host's side: each holds for the next frame only.
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressMouse() => mouseDown = true;
        public static void ReleaseMouse() => mouseUp = true;

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = mouseUp = false;
        }
    }

    public static class Time
    {
        // Each frame of the host's loop stands for a sixtieth of a second.
        public static float deltaTime => 1f / 60;
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        // The speaker: the clip's name goes to standard output.
        public void PlayOneShot(AudioClip clip) => Console.WriteLine(clip.name);
    }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory for this run only, unlike Unity, which saves PlayerPrefs between runs.
        /// </summary>
        private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool quitting { get; private set; }

        public static void Quit() => quitting = true;
    }

    public enum CursorLockMode
    {
        None,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class SerializeField : Attribute
    {
    }
}

namespace TMPro
{
    public class TextMeshPro : UnityEngine.Component
    {
        public string text;
    }
}
