// Stand-in for the Unity engine, not Unity itself: objects, components, messages, coroutines and the frame loop
// that the game's scripts call, and the Host class through which a host builds scenes and runs frames.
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
        internal bool destroyed;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a || b ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            GameObject copy = Copy(original, parent);
            copy.name += "(Clone)";
            // Clones here always come out active, whereas Unity's Instantiate keeps the original's
            // active state.
            copy.SetActive(true);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                copy.Add(c.Copy());
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here, removing the object from the scene list and from its
        /// parent. Unity delays the actual destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                Host.objects.Remove(go);
                go.transform.parent?.children.Remove(go.transform);
                go.components.ForEach(c => c.destroyed = true);
                go.transform.children.ToList().ForEach(c => Destroy(c.gameObject));
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag. In Unity, SetActive also calls OnEnable or OnDisable at once, and
        /// Awake on first activation. Here Awake and Start wait for the next Host.Wake.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        /// <summary>
        /// A new MonoBehaviour only joins the pending list here. Unity runs Awake inside
        /// AddComponent when the object is active.
        /// </summary>
        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Host.pending.Add(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>() =>
            GetComponent<T>() != null || !transform.parent ? GetComponent<T>() : transform.parent.gameObject.GetComponentInParent<T>();

        /// <summary>
        /// Includes components on inactive children, unlike Unity's
        /// GetComponentsInChildren&lt;T&gt;(), which skips them unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// A message with no matching method is ignored silently here. Unity's default SendMessage
        /// logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
                return;
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                if (Host.Call(b, methodName, value) is IEnumerator routine)
                    b.StartCoroutine(routine);
        }

        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.activeInHierarchy && Named(o.transform, name));

        static bool Named(Transform t, string path)
        {
            int slash = path.LastIndexOf('/');
            return t && t.gameObject.name == path.Substring(slash + 1) && (slash < 0 || Named(t.parent, path.Substring(0, slash)));
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal float wake;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(string methodName, object value = null) => StartCoroutine(Host.Call(this, methodName, value) as IEnumerator, methodName);

        public Coroutine StartCoroutine(IEnumerator routine, string name = null)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine, name = name };
            Host.routines.Add(c);
            Host.Resume(c);
            return c;
        }

        public void StopCoroutine(string methodName) => Host.routines.RemoveAll(c => c.owner == this && c.name == methodName);
        public void StopAllCoroutines() => Host.routines.RemoveAll(c => c.owner == this);
        public void Invoke(string methodName, float time) => StartCoroutine(Invoking(methodName, time));

        IEnumerator Invoking(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Call(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at Step (0.02 s) in this stub; in Unity it is the measured time of
        /// the last frame.
        /// </summary>
        public static float time, deltaTime = Host.Step;
        public static int frameCount;
    }

    public static class Host
    {
        public const float Step = 0.02f;
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static Action<AudioSource> Played;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> pending = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

        public static void Start(string scene)
        {
            Time.frameCount = 0;
            Time.time = 0;
            Random.rng = new System.Random(1);
            Input.axes.Clear();
            Input.pressed.Clear();
            Load(scene);
        }

        public static void Load(string scene)
        {
            objects.ToList().ForEach(Object.Destroy);
            pending.Clear();
            routines.Clear();
            touching.Clear();
            Scenes[scene]();
            Wake();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Step); i > 0; i--)
                Frame();
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time = Time.frameCount * Step;
            Input.down = new HashSet<string>(Input.pressed);
            Input.pressed.Clear();
            Wake();
            Triggers();
            Each("Update");
            foreach (Coroutine c in routines.ToList())
                if (!c.owner.gameObject.activeInHierarchy)
                    routines.Remove(c);
                else if (routines.Contains(c) && c.frame < Time.frameCount && Time.time >= c.wake)
                    Resume(c);
            Live<AI.NavMeshAgent>().ForEach(a => a.Move());
            Live<Animator>().ForEach(a => a.Play());
            Each("LateUpdate");
        }

        static void Wake()
        {
            List<MonoBehaviour> fresh = pending.Where(b => b.gameObject.activeInHierarchy).ToList();
            pending.RemoveAll(fresh.Contains);
            fresh.ForEach(b => Call(b, "Awake"));
            fresh.ForEach(b => Call(b, "Start"));
        }

        internal static List<T> Live<T>() where T : Behaviour =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<T>()).Where(c => c.enabled).ToList();

        static void Each(string methodName)
        {
            foreach (MonoBehaviour b in Live<MonoBehaviour>())
                if (b.enabled && b.gameObject.activeInHierarchy && !pending.Contains(b))
                    Call(b, methodName);
        }

        static void Triggers()
        {
            List<Collider> colliders = Live<Collider>();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(
                from t in colliders where t.isTrigger
                from c in colliders
                where c.gameObject != t.gameObject && c.Overlaps(t)
                    && (t is CharacterController || c is CharacterController || t.GetComponent<Rigidbody>() || c.GetComponent<Rigidbody>())
                select (t, c));
            foreach ((Collider t, Collider c) in now.Except(touching).ToList())
            {
                t.gameObject.SendMessage("OnTriggerEnter", c);
                c.gameObject.SendMessage("OnTriggerEnter", t);
            }
            foreach ((Collider t, Collider c) in touching.Except(now).ToList())
            {
                t.gameObject.SendMessage("OnTriggerExit", c);
                c.gameObject.SendMessage("OnTriggerExit", t);
            }
            touching = now;
        }

        internal static void Resume(Coroutine c)
        {
            try
            {
                if (c.routine.MoveNext())
                {
                    c.frame = Time.frameCount;
                    c.wake = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
                    return;
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
            routines.Remove(c);
        }

        internal static object Call(MonoBehaviour b, string methodName, object value = null)
        {
            (Type, string, bool) key = (b.GetType(), methodName, value != null);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == (value == null ? 0 : 1));
            try
            {
                Type type = m?.GetParameters().FirstOrDefault()?.ParameterType;
                return m?.Invoke(b, type == null ? null : new[] { value is IConvertible ? Convert.ChangeType(value, type) : value });
            }
            catch (Exception e)
            {
                Log(e is TargetInvocationException ? e.InnerException : e);
                return null;
            }
        }

        static void Log(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message);
    }
}
