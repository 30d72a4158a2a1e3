// Plain stand-in for the Unity player loop: scenes, the messages Awake, Start, Update and
// OnTriggerEnter, coroutines, Invoke and trigger overlaps. A host calls Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator routine;
            public int frame;
            public bool endOfFrame;
            public float until;
            public CustomYieldInstruction custom;
        }

        internal class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public float time;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static bool building;
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static int frameCount, pendingScene = -1;
        static bool inEndOfFrame;

        public static float frameTime = 1f / 60f;
        public static int activeScene { get; private set; } = -1;
        /// <summary>Called by Reset, so that plug-in singletons start afresh with the game.</summary>
        public static event Action onReset;

        public static IEnumerable<GameObject> activeObjects
        {
            get { return objects.Where(o => o.activeInHierarchy).ToList(); }
        }

        public static void AddScene(string name, Action build)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static int SceneIndex(string name)
        {
            return scenes.FindIndex(s => s.Key == name);
        }

        /// <summary>Forgets every object, and the game's static fields that hold one, as a fresh start of the game does.</summary>
        public static void Reset()
        {
            foreach (Type type in behaviours.Select(b => b.GetType()).Distinct())
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(null, null);
            objects.Clear();
            behaviours.Clear();
            scenes.Clear();
            coroutines.Clear();
            invokes.Clear();
            touching.Clear();
            pendingScene = -1;
            activeScene = -1;
            Time.time = 0f;
            Input.Clear();
            onReset?.Invoke();
        }

        internal static void RequestLoad(int index)
        {
            pendingScene = index;
        }

        static void LoadPending()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null && !go.persistent)
                    Object.Destroy(go);
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            activeScene = index;
            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null)
                    Awake(go);
        }

        /// <summary>Awake for every script in the tree that is active and has not had it.</summary>
        internal static void Awake(GameObject root)
        {
            foreach (GameObject go in root.Tree())
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour b && !b.awoken && go.activeInHierarchy)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                }
            }
        }

        public static void Frame()
        {
            if (pendingScene >= 0)
                LoadPending();
            frameCount++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;

            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.awoken && !b.started && Alive(b))
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine)
                        StartCoroutine(b, "Start", routine);
                }
            }

            Physics();

            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && Alive(b))
                    Send(b, "Update");

            foreach (Coroutine c in coroutines.ToList())
                if (!c.endOfFrame && c.frame <= frameCount && Time.time >= c.until && (c.custom == null || !c.custom.keepWaiting))
                    Step(c);

            foreach (Invocation i in invokes.ToList())
            {
                if (i.time <= Time.time && invokes.Remove(i) && !i.owner.destroyed)
                    Call(i.owner, i.method, null);
            }

            inEndOfFrame = true;
            foreach (Coroutine c in coroutines.ToList())
                if (c.endOfFrame && c.frame <= frameCount)
                    Step(c);
            inEndOfFrame = false;

            Input.EndFrame();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Alive(MonoBehaviour b)
        {
            return !b.destroyed && b.gameObject.activeInHierarchy;
        }

        static void Physics()
        {
            foreach (GameObject go in objects.ToList())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                // Bodies here move by velocity alone; Unity also applies gravity to a
                // non-kinematic Rigidbody with useGravity on, as it is by default.
                if (body != null && !body.isKinematic && go.activeInHierarchy)
                    go.transform.position += body.velocity * Time.deltaTime;
            }

            List<Collider> colliders = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            // Any overlap sends OnTriggerEnter to both objects here, and only on entry; Unity
            // sends it only when one of the two colliders is a trigger, and also sends
            // OnTriggerStay and OnTriggerExit.
            foreach (Collider a in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
            {
                foreach (Collider b in colliders)
                {
                    if (a.gameObject == b.gameObject || !a.Overlaps(b) || now.Contains((b, a)))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        Trigger(a.gameObject, b);
                        Trigger(b.gameObject, a);
                    }
                }
            }
            touching = now;
        }

        static void Trigger(GameObject go, Collider other)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo m = b.GetType().GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && go.activeInHierarchy)
                    Call(b, m, new object[] { other });
            }
        }

        /// <summary>The parameterless method of that name, looked up once a type, since messages go out every frame.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = found;
        }

        static object Send(MonoBehaviour b, string message)
        {
            MethodInfo m = Find(b.GetType(), message);
            return m == null ? null : Call(b, m, null);
        }

        static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        internal static void StartCoroutine(MonoBehaviour owner, string name, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, name = name, routine = routine };
            coroutines.Add(c);
            Step(c);
        }

        static void Step(Coroutine c)
        {
            if (!coroutines.Contains(c))
                return;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(c);
                return;
            }
            object current = c.routine.Current;
            c.endOfFrame = current is WaitForEndOfFrame;
            c.frame = c.endOfFrame && !inEndOfFrame ? frameCount : frameCount + 1;
            c.until = current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            c.custom = current as CustomYieldInstruction;
        }

        /// <summary>A coroutine ends when its object is deactivated or destroyed.</summary>
        internal static void StopInactive()
        {
            coroutines.RemoveAll(c => !Alive(c.owner));
        }
    }
}
