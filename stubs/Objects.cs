// Stand-in for UnityEngine's objects and frame loop: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour with Invoke and coroutines, Time, Resources, Camera, Debug and the
// script attributes. Engine.Frame is the one call that the host makes to run a frame of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>Destroys a GameObject, its children and components; awoken behaviours get OnDestroy.</summary>
        public static void Destroy(Object obj)
        {
            // Only GameObjects are destroyed here, and at once: the object leaves the list and
            // tests false immediately, while Unity waits for the end of the frame and also
            // destroys a component passed alone.
            if (obj is not GameObject go || go.destroyed)
                return;
            go.destroyed = true;
            Engine.objects.Remove(go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b && b.awoken)
                    b.Send("OnDestroy");
            }
            foreach (GameObject child in Engine.objects.FindAll(o => o.transform.parent == go.transform))
                Destroy(child);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, null, position, rotation);

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Instantiate(original, parent, original.transform.localPosition, original.transform.localRotation);

        /// <summary>An active copy, its components copied field by field, awoken at once.</summary>
        private static GameObject Instantiate(GameObject original, Transform parent, Vector3 localPosition, Quaternion localRotation)
        {
            // The copy is always active and takes no children, unlike Unity, which keeps the
            // original's active state and copies the whole hierarchy.
            GameObject clone = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            clone.transform.parent = parent;
            clone.transform.localPosition = localPosition;
            clone.transform.localRotation = localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => c is not Transform))
            {
                // MemberwiseClone is shallow, so a list or array field is shared by original and
                // copy, whereas Unity gives the copy its own serialized collections.
                Component copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (MonoBehaviour b in clone.components.OfType<MonoBehaviour>())
                b.Wake();
            return clone;
        }

        public static T[] FindObjectsOfType<T>() => Engine.Live<T>().ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { active = value; }

        /// <summary>Behaviours added here are awoken by the next frame.</summary>
        public T AddComponent<T>() where T : Component
        {
            T c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Position and rotation are world values through the parent; scale is not inherited.</summary>
    public class Transform : Component
    {
        /// <summary>
        /// A plain field: setting it keeps localPosition, so the world position moves, unlike
        /// Unity's parent setter, which keeps the world position.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }

        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 forward => rotation * Vector3.forward;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        /// <summary>Calls the script's method of that name, private ones too, as Unity does.</summary>
        internal void Send(string method, params object[] args)
        {
            if (!methods.TryGetValue((GetType(), method), out MethodInfo m))
                methods[(GetType(), method)] = m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal void Wake()
        {
            awoken = true;
            Send("Awake");
        }

        public void Invoke(string methodName, float time) => StartCoroutine(InvokeAfter(methodName, time));

        private IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Send(methodName);
        }

        /// <summary>Runs to the first yield now; the rest runs after Update in later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine, owner = this };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal Coroutine inner;
        internal float due;
        internal bool done;
        private int lastFrame = -1;

        internal void Step()
        {
            if (!owner)
                done = true;
            // A coroutine on an inactive object pauses here and resumes on reactivation; Unity
            // stops it.
            if (done || lastFrame == Engine.frame || !owner.gameObject.activeInHierarchy
                || (inner != null && !inner.done) || Time.time + 1e-4f < due)
                return;
            lastFrame = Engine.frame;
            done = !routine.MoveNext();
            inner = routine.Current as Coroutine;
            due = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's side of the engine: the live objects and the frame loop.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static int frame;

        internal static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        private static void Run(string method, List<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour b in behaviours)
                if (b && b.enabled && b.started && b.gameObject.activeInHierarchy)
                    b.Send(method);
        }

        /// <summary>Awake, Start, a physics step and FixedUpdate, Update, then due Invokes and coroutines.</summary>
        public static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b && !b.awoken && b.gameObject.activeInHierarchy)
                    b.Wake();
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            Physics.Step();
            List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
            Run("FixedUpdate", behaviours);
            Run("Update", behaviours);
            foreach (Coroutine c in routines.ToList())
                c.Step();
            routines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Always 0.02 s, so time advances by exactly that each frame, unlike Unity's measured
        /// frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Resources
    {
        /// <summary>One T per file under Resources/path beside the program, named after the file.</summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder))
                return new T[0];
            return Directory.GetFiles(folder).OrderBy(f => f).Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1920;
        public int pixelHeight = 1080;

        /// <summary>The first active camera tagged "MainCamera".</summary>
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class Cursor
    {
        public static bool visible { get; set; }
    }

    public static class LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default" };

        /// <summary>Each new name gets the next free layer number.</summary>
        public static int NameToLayer(string layerName)
        {
            // Any unknown name is added here; Unity returns -1 for a layer that is not defined.
            if (!layers.Contains(layerName))
                layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
    }

    public class MissingComponentException : Exception { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}
