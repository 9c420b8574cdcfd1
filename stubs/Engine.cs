// A stand-in for the Unity engine, written from what src/ calls: objects and components, messages found by name,
// coroutines, frames of 1/60 s on a simulated clock, circle triggers, and scenes that the start registers in code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> World = new List<GameObject>();
        public static string Scene;
        public static int Frame;
        internal static string nextScene;
        static readonly List<(GameObject, float)> doomed = new List<(GameObject, float)>();
        static readonly List<(MonoBehaviour, IEnumerator, float)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static float Now => Frame / 60f;

        public static void Load(string name)
        {
            foreach (var go in World.Where(g => !g.kept).ToList())
            {
                Kill(go);
            }
            Scene = name;
            int count = World.Count;
            Scenes[name]();
            foreach (var go in World.Skip(count).ToList())
            {
                go.SendMessage("Awake");
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)MathF.Round(seconds * 60); i > 0; i--)
            {
                Step();
            }
        }

        static void Step()
        {
            Frame++;
            foreach (var go in World)
            {
                var body = go.GetComponent<Rigidbody2D>();
                if (body) { go.transform.position += body.velocity * Time.deltaTime; }
            }
            Touch();
            foreach (var go in World.ToList().Where(g => g.active))
            {
                if (!go.started) { go.started = true; go.SendMessage("Start"); }
                // Update and Start reach every component of an active object even when its enabled
                // flag is false. Unity, unlike this stub, skips disabled behaviours.
                go.SendMessage("Update");
            }
            foreach (var routine in routines.Where(r => r.Item3 <= Now + 1e-4f).ToList())
            {
                routines.Remove(routine);
                if (routine.Item1) { Resume(routine.Item1, routine.Item2); }
            }
            foreach (var item in doomed.Where(d => d.Item2 <= Now + 1e-4f).ToList())
            {
                doomed.Remove(item);
                Kill(item.Item1);
            }
            if (nextScene != null)
            {
                string name = nextScene;
                nextScene = null;
                Load(name);
            }
        }

        static void Touch()
        {
            foreach (var (a, b) in touching.ToList())
            {
                if (a && b && Overlap(a, b)) { continue; }
                touching.Remove((a, b));
                if (a) { a.gameObject.SendMessage("OnTriggerExit2D", b); }
                if (b) { b.gameObject.SendMessage("OnTriggerExit2D", a); }
            }
            var colliders = World.Select(g => g.GetComponent<Collider2D>()).Where(c => c).ToList();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Any two overlapping circles raise trigger messages here, with no Rigidbody2D
                    // or trigger flag needed. Unity needs a Rigidbody2D on one side and a collider
                    // marked as a trigger.
                    if (Overlap(a, b) && touching.Add((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                }
            }
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            return ((Vector2)a.transform.position - b.transform.position).magnitude < a.radius + b.radius;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((owner, routine, Now + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
            }
        }

        internal static void Doom(GameObject go, float delay) { doomed.Add((go, Now + delay)); }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            go.transform.SetParent(null);
            World.Remove(go);
        }
    }

    public class Object
    {
        internal bool destroyed;

        public static implicit operator bool(Object obj) { return obj != null && !obj.destroyed; }

        /// <summary>
        /// The rotation argument is ignored, and the copy gets an empty child list. Unity applies
        /// the rotation and clones the whole child hierarchy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var copy = new GameObject();
            copy.components.Clear();
            foreach (var part in source.components)
            {
                var clone = (Component)part.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform = (Transform)copy.components[0];
            copy.transform.children = new List<Transform>();
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.SendMessage("Awake");
            return (T)(original is Component c ? copy.components[source.components.IndexOf(c)] : (Object)copy);
        }

        public static void Destroy(GameObject obj, float t = 0) { Engine.Doom(obj, t); }

        public static void DontDestroyOnLoad(GameObject target) { target.kept = true; }

        public static T FindObjectOfType<T>()
        {
            return Engine.World.Where(g => g.active).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, started, kept;
        public Transform transform;

        public GameObject()
        {
            transform = AddComponent<Transform>();
            Engine.World.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var part = new T { gameObject = this };
            components.Add(part);
            return part;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SetActive(bool value) { active = value; }

        /// <summary>
        /// A method name that no component has is skipped silently. Unity by default logs an error
        /// when no receiver is found.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var part in components)
            {
                var method = part.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(part, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) { Engine.Resume(this, routine); }
    }

    public class ScriptableObject : Object { }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Vector3 eulerAngles;
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 up => new Vector3(-MathF.Sin(eulerAngles.z / Mathf.Rad2Deg), MathF.Cos(eulerAngles.z / Mathf.Rad2Deg));

        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() { return children.GetEnumerator(); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class WaitForEndOfFrame { }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName, fileName;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.nextScene = sceneName; }
    }
}
