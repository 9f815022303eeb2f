// Stand-in for the Unity engine (a host that is not rebuilt here): objects, components, scenes and the
// frame loop, written from what the game's scripts call, plus the few members a host needs to build a
// scene and run its frames (Engine, Transform.parent, Collider.size, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool gone;

        // A destroyed object, or a part of one, equals null, as in the engine.
        static bool Gone(Object o) => o is null || (o is Component c ? c.gameObject.gone : o.gone);
        public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        // Clones a GameObject with its children and components; fields of the copies that point into the
        // original's hierarchy point at the clone's own parts.
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject clone = Engine.Clone(original as GameObject, null, copies);
            clone.name += "(Clone)";
            foreach (Component c in copies.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Engine.Fields | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object v && copies.TryGetValue(v, out Object copy))
                            f.SetValue(c, copy);
            return clone as T;
        }

        // The object goes at the end of the frame.
        public static void Destroy(Object obj) => Engine.destroyed.Add((GameObject)obj);

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool active => activeSelf;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Active objects only, as in the engine.
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Copy()
        {
            var copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour b)
                b.started = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs the routine up to its first yield at once, then resumes it each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = gameObject, steps = routine };
            if (Engine.Step(r))
                Engine.routines.Add(r);
        }

        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Engine.Fields).Invoke(this, null));
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentLink;

        public Transform parent
        {
            get => parentLink;
            set { parentLink?.children.Remove(this); parentLink = value; value?.children.Add(this); }
        }

        // A child's rotation is not composed with its parent's: the scripts only turn root objects.
        public Quaternion rotation { get => localRotation; set => localRotation = value; }
        public Vector3 forward => localRotation * new Vector3(0, 0, 1);
        public Vector3 up => localRotation * new Vector3(0, 1, 0);

        public void LookAt(Vector3 target) => localRotation = Quaternion.LookRotation(target - position);
    }

    public class AsyncOperation
    {
        public virtual bool isDone => true;
    }

    // The host's side of the engine: scenes by index and the frame loop.
    public static class Engine
    {
        internal const BindingFlags Fields = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> destroyed = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static int? sceneToLoad;
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal class Routine
        {
            public GameObject owner;
            public IEnumerator steps;
        }

        public static void RegisterScene(int index, Action builder) => scenes[index] = builder;

        // A prefab is kept outside the scene: Find and the frames don't see it, Instantiate copies it in.
        public static GameObject Prefab(GameObject obj)
        {
            foreach (GameObject o in Tree(obj))
                objects.Remove(o);
            return obj;
        }

        // True while a coroutine waits on an operation that has not finished.
        public static bool Waiting => routines.Any(r => r.steps.Current is AsyncOperation op && !op.isDone);

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.timeSinceLevelLoad += Time.deltaTime;
            List<Routine> resumed = routines.ToList();
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
                Call(b, "Update");
            foreach (Routine r in resumed)
                if (r.owner.gone || !Step(r))
                    routines.Remove(r);
            Triggers();
            foreach (GameObject o in destroyed.SelectMany(Tree).ToList())
            {
                objects.Remove(o);
                o.gone = true;
            }
            destroyed.Clear();
            if (sceneToLoad is int n)
            {
                sceneToLoad = null;
                objects.ForEach(o => o.gone = true);
                objects.Clear();
                routines.Clear();
                touching.Clear();
                Time.timeSinceLevelLoad = 0;
                scenes[n]();
            }
        }

        internal static bool Step(Routine r)
        {
            if (r.steps.Current is AsyncOperation op && !op.isDone)
                return true;
            try { return r.steps.MoveNext(); }
            catch (Exception e) { Console.WriteLine(e); return false; }
        }

        internal static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            clone.SetActive(original.activeSelf);
            clone.components.Clear();
            copies[original] = clone;
            foreach (Component c in original.components)
            {
                var copy = c.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
                copies[c] = copy;
            }
            clone.transform.children = new List<Transform>();
            clone.transform.parent = parent;
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, clone.transform, copies);
            return clone;
        }

        static IEnumerable<GameObject> Tree(GameObject o) =>
            new[] { o }.Concat(o.transform.children.SelectMany(t => Tree(t.gameObject)));

        // Enabled behaviours of active objects, as they stand when a pass begins.
        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        // Start, Update and OnTriggerEnter are private in the scripts: found by name, as the engine does.
        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            if (!b.gameObject.activeInHierarchy)
                return;
            try { b.GetType().GetMethod(method, Fields)?.Invoke(b, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        // OnTriggerEnter goes to both objects once, when two colliders begin to overlap on x and z.
        static void Triggers()
        {
            List<Collider> all = Object.FindObjectsOfType<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    if (Math.Abs(d.x) * 2 >= a.size.x + b.size.x || Math.Abs(d.z) * 2 >= a.size.z + b.size.z)
                        continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                        continue;
                    foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Call(m, "OnTriggerEnter", b);
                    foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Call(m, "OnTriggerEnter", a);
                }
            touching = now;
        }
    }
}
