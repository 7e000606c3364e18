// Stand-in for Unity's value types and static helpers (vectors, colours, time, keys, random numbers,
// the log): not Unity, only what the game's scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        internal bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
        public override string ToString() { return "[" + x + "," + y + "," + width + "," + height + "]"; }
    }

    public static class Mathf
    {
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Abs(int value) { return value < 0 ? -value : value; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random(System.Environment.TickCount); //seeded from the clock

        public static int seed { set { generator = new System.Random(value); } }

        //The upper bound is excluded
        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public static class Debug
    {
        /// <summary>
        /// A null message throws NullReferenceException in this stub, unlike Unity, which logs
        /// "Null".
        /// </summary>
        public static void Log(object message) { Engine.Print(message.ToString()); }
        public static void LogError(object message) { Engine.Print("error: " + message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This stub fixes it at 0.02 in every callback, unlike Unity, where Update sees the length
        /// of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Z, Space, Q, W, E, R, Pause }

    //Keys are held as the host presses them; a key is down on the first frame it is held
    public static class Input
    {
        internal static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
            { "z", KeyCode.Z }, { "space", KeyCode.Space }, { "q", KeyCode.Q }, { "w", KeyCode.W }, { "e", KeyCode.E }, { "r", KeyCode.R },
            { "pause", KeyCode.Pause }
        };
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(string name) { return down.Contains(names[name]); }
    }
}
