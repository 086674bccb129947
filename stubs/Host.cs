// Part of the plain Unity engine stand-in, and not Unity API: the player's side of the engine. It keeps the scene's
// objects, runs the frame loop (Start, FixedUpdate and 2D physics, Update, coroutines, Invoke, animation events,
// tweens, end-of-frame destroys and scene switches) and lets the player program (example/) and the tests build scenes,
// register prefabs, feed input and quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal sealed class Pending
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at;

            internal Pending(MonoBehaviour owner, string method, double at)
            {
                this.owner = owner;
                this.method = method;
                this.at = at;
            }
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> building;
        internal static int assetDepth;
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static double time;
        internal static int frame;
        /// <summary>
        /// The screen is a fixed 1080 by 1920 until SetScreen changes it, whereas Unity reports the
        /// real display size.
        /// </summary>
        internal static int screenWidth = 1080;
        internal static int screenHeight = 1920;
        internal static string prefsFolder;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<KeyValuePair<string, GameObject>> prefabs = new List<KeyValuePair<string, GameObject>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static Touch[] nextTouches = new Touch[0];
        static string repoRoot;

        /// <summary>
        /// Where Debug.Log prints.
        /// </summary>
        public static TextWriter log = Console.Out;
        /// <summary>
        /// The network state is a fixed value that only callers change, while Unity reports the
        /// device's actual connection.
        /// </summary>
        public static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string SceneName { get; private set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        /// <summary>
        /// The folder that holds Assets/Resources: found upward from the working folder, else from the program's.
        /// </summary>
        public static string RepoRoot
        {
            get
            {
                if (repoRoot == null)
                {
                    repoRoot = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
                }
                return repoRoot;
            }
        }

        static string FindRoot(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources")))
                {
                    return d.FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// Drops every object and all engine and stand-in state. The prefs folder is the argument, else the
        /// environment variable UNITY_PERSISTENT_DATA_PATH, else Saves/ in the repository.
        /// </summary>
        public static void Reset(string persistentDataPath = null)
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            building = null;
            assetDepth = 0;
            destroyQueue.Clear();
            routines.Clear();
            invokes.Clear();
            starts.Clear();
            scenes.Clear();
            prefabs.Clear();
            Animator.pending.Clear();
            Physics2D.contacts.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            GoogleMobileAd.Reset();
            IronSource.Reset();
            UM_GameServiceManager.Reset();
            time = 0;
            frame = 0;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            // A fixed seed makes every run repeat the same random sequence, while Unity seeds its
            // generator differently at each launch.
            Random.generator = new System.Random(0);
            pendingScene = null;
            SceneName = null;
            nextTouches = new Touch[0];
            Input.touches = new Touch[0];
            Input.mousePosition = Vector3.zero;
            Input.keys.Clear();
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            prefsFolder = persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(RepoRoot, "Saves");
            PlayerPrefs.Load();
        }

        /// <summary>
        /// build lays out the scene's objects; their Awake and OnEnable run after it returns, as at a scene load.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string path, GameObject asset)
        {
            prefabs.Add(new KeyValuePair<string, GameObject>(path, asset));
        }

        /// <summary>
        /// Objects made inside using (Host.Assets()) are assets: in no scene, nothing of them runs.
        /// </summary>
        public static IDisposable Assets()
        {
            assetDepth++;
            return new AssetScope();
        }

        sealed class AssetScope : IDisposable
        {
            public void Dispose()
            {
                assetDepth--;
            }
        }

        /// <summary>
        /// Builds a registered scene at once (the boot scene); SceneManager.LoadScene waits for the end of the frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.transform.root.gameObject.keep)
                {
                    DestroyNow(go);
                }
            }
            SceneName = name;
            List<GameObject> made = new List<GameObject>();
            building = made;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = null;
            }
            foreach (GameObject go in made)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour m)
                        {
                            ActivateComponent(m);
                        }
                    }
                }
            }
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        public static void SetScreen(int width, int height)
        {
            screenWidth = width;
            screenHeight = height;
        }

        /// <summary>
        /// The one touch that Input.touches holds during the next frame.
        /// </summary>
        public static void Touch(TouchPhase phase, Vector2 position)
        {
            nextTouches = new[] { new Touch { phase = phase, position = position } };
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Input.keys.Add(key);
            }
            else
            {
                Input.keys.Remove(key);
            }
        }

        /// <summary>
        /// Only OnApplicationQuit is sent here, and nothing is torn down, whereas Unity goes on to
        /// send OnDisable and OnDestroy to the scripts as it closes the scenes.
        /// </summary>
        public static void Quit()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour m && m.awoken)
                        {
                            Send(m, "OnApplicationQuit");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs frames of 1/60 s.
        /// </summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        static void Frame()
        {
            frame++;
            // Every frame lasts exactly 1/60 s of scaled time, unlike Unity's measured frame time,
            // and FixedUpdate with the physics step below runs once per frame on this same delta
            // instead of on Unity's own fixed timestep, which may run zero or several times in one
            // frame.
            Time.deltaTime = Time.timeScale / 60f;
            time += Time.deltaTime;
            Input.touches = nextTouches;
            nextTouches = new Touch[0];
            if (Input.touches.Length > 0)
            {
                Input.mousePosition = Input.touches[0].position;
            }
            RunStarts();
            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            // No LateUpdate is sent anywhere in this loop, while Unity calls it on every started,
            // enabled script after Update and the coroutines of each frame.
            Broadcast("Update");
            RunRoutines();
            foreach (Pending p in invokes.ToArray())
            {
                if (p.at <= time)
                {
                    invokes.Remove(p);
                    if (p.owner)
                    {
                        Send(p.owner, p.method);
                    }
                }
            }
            Animator.Fire();
            DG.Tweening.DOTween.Update(Time.deltaTime);
            Input.touches = new Touch[0];
            foreach (Object o in destroyQueue.ToArray())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                MonoBehaviour m = starts[0];
                starts.RemoveAt(0);
                if (m && !m.started && m.enabled && m.gameObject.activeInHierarchy)
                {
                    m.started = true;
                    Send(m, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour m && m.started && m.enabled && !m.destroyed && Find(m.GetType(), message) != null)
                    {
                        Send(m, message);
                    }
                }
            }
        }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length <= 1)
                    {
                        found = mi;
                        break;
                    }
                }
            }
            methods[key] = found;
            return found;
        }

        /// <summary>
        /// Sends a message by name, private methods included; an exception is logged and the frame goes on, as in
        /// Unity.
        /// </summary>
        internal static void Send(MonoBehaviour m, string message, object argument = null)
        {
            MethodInfo mi = Find(m.GetType(), message);
            if (mi == null)
            {
                return;
            }
            try
            {
                object result = mi.Invoke(m, mi.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is IEnumerator routine)
                {
                    StartRoutine(m, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        /// <summary>
        /// Awake and OnEnable for an object that is now active in the hierarchy, its children included.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    ActivateComponent(m);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        internal static void ActivateComponent(MonoBehaviour m)
        {
            if (!m.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!m.awoken)
            {
                m.awoken = true;
                Send(m, "Awake");
                // Unity tells every script that the application is not paused as it initialises.
                Send(m, "OnApplicationPause", false);
            }
            if (m.enabled && !m.enabledCalled && m.gameObject.activeInHierarchy && !m.destroyed)
            {
                m.enabledCalled = true;
                Send(m, "OnEnable");
                if (!m.started)
                {
                    starts.Add(m);
                }
            }
        }

        internal static void DeactivateComponent(MonoBehaviour m)
        {
            if (m.enabledCalled)
            {
                m.enabledCalled = false;
                Send(m, "OnDisable");
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m)
                {
                    DeactivateComponent(m);
                    m.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go == null)
            {
                // A component destroyed on its own gets OnDisable but no OnDestroy here, while
                // Unity also calls OnDestroy on a destroyed script that has had its Awake.
                if (o is MonoBehaviour m)
                {
                    DeactivateComponent(m);
                    m.StopAllCoroutines();
                }
                o.destroyed = true;
                ((Component)o).gameObject.components.Remove((Component)o);
                return;
            }
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            MarkDestroyed(go);
            go.transform.SetParent(null, false);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    Send(m, "OnDestroy");
                    m.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            objects.Remove(go);
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; an inactive object can't start one, as in Unity.
        /// </summary>
        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, enumerator = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.enumerator.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                routines.Remove(c);
                return;
            }
            object current = c.enumerator.Current;
            c.afterFrame = frame;
            // Any yielded value other than WaitForSeconds, a Coroutine or an IEnumerator only
            // waits for the next frame, so a WaitForEndOfFrame resumes a frame later here rather
            // than at the end of the current frame as in Unity.
            c.until = current is WaitForSeconds w ? time + w.seconds : 0;
            c.waitingFor = current as Coroutine;
            if (current is IEnumerator nested)
            {
                c.waitingFor = StartRoutine(c.owner, nested);
            }
        }

        static void RunRoutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    routines.Remove(c);
                }
                else if (c.afterFrame < frame && time >= c.until && (c.waitingFor == null || c.waitingFor.done))
                {
                    Advance(c);
                }
            }
        }
    }
}
