// Stand-in for the Unity engine (namespace UnityEngine), which cannot run here: only the members that
// src/ and the host example call. It holds values plainly; there is no rendering, physics or audio.
// GameObject.BroadcastMessage is how the host sends Awake and Update, as the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public readonly Transform transform;
        private readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity runs Awake on a component as soon as AddComponent adds it to an active object;
            // this stub does not, so Awake arrives only through BroadcastMessage.
            T component = new T();
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in m_components)
            {
                if (component is T) return component as T;
            }
            return null;
        }

        /// <summary>
        /// Calls the named method, private ones included, on every component of this object and
        /// then of its children.
        /// </summary>
        public void BroadcastMessage(string methodName)
        {
            // Components without the method are skipped silently here, while Unity's
            // BroadcastMessage, whose default option requires a receiver, logs an error when no
            // component has the method.
            foreach (Component component in m_components)
            {
                MethodInfo method = component.GetType().GetMethod(methodName,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null) method.Invoke(component, null);
            }
            foreach (Transform child in transform.m_children)
            {
                child.gameObject.BroadcastMessage(methodName);
            }
        }
    }

    public class Transform
    {
        public readonly GameObject gameObject;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;

        internal Transform(GameObject owner)
        {
            gameObject = owner;
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
            }
        }

        /// <summary>World position, offsets only: the stand-in has no rotation or scale.</summary>
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
        }
    }

    public class Component
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up
        {
            get { return new Vector2(0.0f, 1.0f); }
        }

        public static Vector2 operator -(Vector2 v)
        {
            return new Vector2(-v.x, -v.y);
        }

        /// <summary>Unsigned angle between the two directions, in degrees.</summary>
        public static float Angle(Vector2 from, Vector2 to)
        {
            // With a zero-length vector this stub divides zero by zero and returns NaN, whereas
            // Unity returns 0 for such vectors.
            double lengths = Math.Sqrt((from.x * from.x + from.y * from.y) * (to.x * to.x + to.y * to.y));
            double cos = (from.x * to.x + from.y * to.y) / lengths;
            return (float)(Math.Acos(Math.Max(-1.0, Math.Min(1.0, cos))) * 180.0 / Math.PI);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public override string ToString()
        {
            return "(" + x.ToString("0.###") + ", " + y.ToString("0.###") + ", " + z.ToString("0.###") + ")";
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Max(0.0f, Math.Min(1.0f, t));
        }

        public static float InverseLerp(float a, float b, float value)
        {
            if (a == b) return 0.0f;
            return Math.Max(0.0f, Math.Min(1.0f, (value - a) / (b - a)));
        }
    }

    /// <summary>The host sets deltaTime before each frame, as the engine's frame loop would.</summary>
    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            // Unity logs the message unchanged at error level; this stub only writes it to the
            // console with an "Error: " prefix.
            Console.WriteLine("Error: " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
