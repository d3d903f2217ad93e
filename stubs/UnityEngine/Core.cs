// A stand-in for the Unity engine: plain C# types with the Unity 4 members the game uses.
// Objects, components and game objects; the small value types; Debug and Event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave = 61 }

    /// <summary>
    /// Unlike Unity's Object, this class overrides neither == nor the bool conversion, so an object
    /// marked destroyed still compares unequal to null.
    /// </summary>
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;
        internal HideFlags flags;

        protected Object() { }

        public string name { get { return objName; } }
        public HideFlags hideFlags { set { flags = value; } }

        /// <summary>
        /// Destroy only sets the destroyed flag, and does so at once, whereas Unity removes the
        /// object after the current frame's update.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) obj.destroyed = true;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal Transform ownTransform;
        protected Component() { }
    }

    public class Transform : Component
    {
        internal Vector3 pos;
        internal Transform() { }
        public Vector3 position { set { pos = value; } }
    }

    public class Behaviour : Component
    {
        protected Behaviour() { }
    }

    public class MonoBehaviour : Behaviour
    {
        protected MonoBehaviour() { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform ownTransform;

        public GameObject(string name)
        {
            objName = name ?? "";
            ownTransform = new Transform();
            ownTransform.objName = objName;
            ownTransform.owner = this;
            ownTransform.ownTransform = ownTransform;
            components.Add(ownTransform);
        }

        public Transform transform { get { return ownTransform; } }

        public AudioSource audio
        {
            get
            {
                foreach (var c in components)
                    if (c is AudioSource s) return s;
                return null;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            // No Awake, OnEnable or Start is sent to the new component, unlike Unity, which calls
            // Awake when a MonoBehaviour is added.
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.objName = objName;
            c.owner = this;
            c.ownTransform = ownTransform;
            components.Add(c);
            return c;
        }
    }

    public class TextAsset : Object
    {
        internal byte[] data;
        internal TextAsset(string name, byte[] data) { objName = name; this.data = data; }
        public byte[] bytes { get { return data; } }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r; this.g = g; this.b = b; this.a = a;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        internal float z;

        internal Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Vector4
    {
#pragma warning disable CS0649 // only zero is used; the fields keep the shape of a Vector4
        internal float x, y, z, w;
#pragma warning restore CS0649

        public static Vector4 zero { get { return default(Vector4); } }

        public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
    }

    public struct Rect
    {
        private float x, y, w, h;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; w = width; h = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float width { get { return w; } }
        public float height { get { return h; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }
    }

    public enum EventType { Repaint = 7 }

    public class Event
    {
        private static readonly Event theCurrent = new Event();
        internal Event() { }

        /// <summary>The event being processed. The host sets its type before each OnGUI call.</summary>
        public static Event current { get { return theCurrent; } }

        /// <summary>Host-facing setter: the host sets it before calling OnGUI.</summary>
        public EventType type { get; set; } = EventType.Repaint;
    }
}
