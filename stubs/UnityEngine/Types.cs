// Stand-in for the small Unity types the scripts call: vectors, Mathf, Time, Input, Debug,
// Application, colliders, textures and the inspector attributes. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }

    public static class Time {
        public static float time;
        /// <summary>
        /// Every frame advances by this same 0.02 s, where Unity measures each frame's real
        /// duration.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { Escape }

    public static class Input {
        // The keys the host holds down.
        public static HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Application {
        // PIANO_DATA names the folder; a folder under the user's home otherwise.
        public static string persistentDataPath = Environment.GetEnvironmentVariable("PIANO_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".piano");

        /// <summary>
        /// Unity's Quit closes the player. Here it only logs and raises the flag, and the run goes
        /// on until the host checks it.
        /// </summary>
        public static void Quit() {
            Debug.Log("Application.Quit");
            Engine.quitting = true;
        }
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class BoxCollider : Collider {
        public Vector3 size;
    }

    public class Texture : Object {
        public Texture(string name) { this.name = name; }
    }

    public class HideInInspector : Attribute { }

    public class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public RequireComponent(Type type) { }
    }
}
