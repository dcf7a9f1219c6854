// Unity engine stand-in: the headless player loop that the host program and the tests drive.
// It keeps the scene, calls the scripts' messages in the engine's order, runs coroutines and
// timed invokes, destroys at the end of the frame and loads levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a headless frame loop over a scene held in static lists. Each Frame advances the frame
    /// clock, then runs as many fixed steps as the fixed clock needs to catch up; each step sends
    /// any due Start, then FixedUpdate, a physics step and fixed-phase coroutines. It then runs
    /// Start, Update, timed invokes, update coroutines, LateUpdate, ticking components and the GUI
    /// passes, and ends with queued destroys and any pending level load. Messages are looked up by
    /// reflection for each type and name, then cached, and a message that returns IEnumerator
    /// becomes a coroutine. Reset clears all of this shared state and opens a scene that holds only
    /// a main camera.
    /// </summary>
    public static class EngineRuntime
    {
        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float nextTime;
            public float rate;
        }

        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Component> s_ticking = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_pendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_timedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<MonoBehaviour, int> s_guiDepths = new Dictionary<MonoBehaviour, int>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();
        private static readonly List<string> s_levelNames = new List<string> { "", "main", "LevelEmpty" };
        private static string s_pendingLevel;
        internal static long s_fixedSteps;
        private static StreamWriter s_log;

        /// <summary>Errors thrown by scripts; the player logs them and goes on, as the engine does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested;
        public static int FrameCount;
        public static string StreamingAssetsPath = string.Empty;
        public static string PersistentDataPath = string.Empty;
        public static string ResourcesPath = string.Empty;
        public static string LogPath;
        /// <summary>When set, each frame first waits for the requests in flight, so they finish
        /// within one frame of game time; tests run frames faster than real time.</summary>
        public static bool AwaitRequests;
        private static readonly List<System.Threading.Tasks.Task> s_requests = new List<System.Threading.Tasks.Task>();

        /// <summary>The project's root: the nearest folder above the running program that holds StreamingAssets/.</summary>
        public static string FindProjectRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !Directory.Exists(Path.Combine(dir, "StreamingAssets")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir ?? Directory.GetCurrentDirectory();
        }

        /// <summary>Lays out the player's folders: the root's StreamingAssets/ as a file:// URL, as the
        /// Android player gives it, its Resources/, and a writable data folder that holds Player.log.</summary>
        public static void UseFolders(string root, string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            StreamingAssetsPath = new Uri(Path.Combine(root, "StreamingAssets")).AbsoluteUri;
            ResourcesPath = Path.Combine(root, "Resources");
            PersistentDataPath = dataPath;
            LogPath = Path.Combine(dataPath, "Player.log");
        }

        /// <summary>Clears the scene, time and input, and opens a new empty scene with a main camera.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                DestroyNow(go, false);
            s_objects.Clear();
            s_behaviours.Clear();
            s_ticking.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_pendingDestroys.Clear();
            s_timedDestroys.Clear();
            s_guiDepths.Clear();
            s_pendingLevel = null;
            s_fixedSteps = 0;
            Exceptions.Clear();
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Assets.Reset();
            AndroidJNI.Reset();
            TouchScreenKeyboard.Reset();
            Application.s_loadedLevelName = string.Empty;
            Application.s_loadedLevel = 0;
            CloseLog();
            CreateSceneCamera();
        }

        private static void CreateSceneCamera()
        {
            GameObject cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 1f, -10f);
            cameraObject.AddComponent<Camera>();
        }

        /// <summary>Runs one frame of the player loop; deltaTime is real time, scaled by Time.timeScale.</summary>
        public static void Frame(float deltaTime)
        {
            FrameCount++;
            if (AwaitRequests)
            {
                System.Threading.Tasks.Task.WhenAny(System.Threading.Tasks.Task.WhenAll(s_requests.ToArray()), System.Threading.Tasks.Task.Delay(20000)).Wait();
                s_requests.RemoveAll(t => t.IsCompleted);
            }
            Input.BeginFrame();
            float dt = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_realtimeSinceStartup += deltaTime;

            Time.s_frameTime += dt;
            // The fixed clock catches up with the frame clock; with timeScale 0 it stands still.
            while (Time.timeScale > 0f && Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_frameTime + 1e-5f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_time = (float)Time.s_fixedTime;
                Time.s_deltaTime = Time.fixedDeltaTime;
                FixedStep();
            }
            Time.s_time = (float)Time.s_frameTime;
            Time.s_deltaTime = dt;

            StartPending();
            Broadcast("Update", true);
            RunInvokes();
            RunCoroutines(Phase.Update);
            StartPending();
            Broadcast("LateUpdate", true);
            foreach (Component c in s_ticking.ToArray())
            {
                if (!c.m_destroyed && c.gameObject.activeInHierarchy)
                    ((ITicking)c).Tick(dt);
            }
            RunGUI();
            EndOfFrame();
            Input.EndFrame();
            if (s_log != null)
                s_log.Flush();
        }

        /// <summary>Runs frames of a fixed step until the given game time has passed.</summary>
        public static void Run(float seconds, float step = 1f / 30f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / step - 1e-4));
            for (int i = 0; i < frames; i++)
                Frame(step);
        }

        /// <summary>Sends OnApplicationQuit, then destroys every object, as the player does when it closes.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed && HasMessage(mb.GetType(), "OnApplicationQuit"))
                    SendMessageTo(mb, "OnApplicationQuit", null);
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.transform.m_parent == null)
                    DestroyNow(go);
            }
            CloseLog();
        }

        private enum Phase { Fixed, Update }

        private static void FixedStep()
        {
            s_fixedSteps++;
            StartPending();
            Broadcast("FixedUpdate", true);
            Physics.Step();
            RunCoroutines(Phase.Fixed);
        }

        private static void StartPending()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started && mb.m_awoken && !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_started = true;
                    SendMessageTo(mb, "Start", null);
                }
            }
        }

        private static void Broadcast(string message, bool needsStart)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_destroyed || !mb.enabled || (needsStart && !mb.m_started) || !mb.gameObject.activeInHierarchy)
                    continue;
                if (HasMessage(mb.GetType(), message))
                    SendMessageTo(mb, message, null);
            }
        }

        // ---- registration ----

        internal static void RegisterRequest(System.Threading.Tasks.Task request)
        {
            s_requests.RemoveAll(t => t.IsCompleted);
            s_requests.Add(request);
        }

        internal static void RegisterObject(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type, Component copySource)
        {
            if (go == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return null;
            }
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (go.m_isAsset)
                return c;
            Register(c);
            Behaviour b = c as Behaviour;
            if (b != null && go.activeInHierarchy)
            {
                b.m_awoken = true;
                SendMessageTo(b, "Awake", null);
                if (b.enabled && !b.m_destroyed)
                {
                    SendMessageTo(b, "OnEnable", null);
                    b.OnEngineEnable();
                }
            }
            return c;
        }

        private static void Register(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                s_behaviours.Add(mb);
            if (c is ITicking)
                s_ticking.Add(c);
            Collider col = c as Collider;
            if (col != null)
                Physics.Register(col);
        }

        internal static Type FindComponentType(string className)
        {
            Type found;
            if (s_typeCache.TryGetValue(className, out found))
                return found;
            foreach (Assembly asm in Assemblies())
            {
                Type t = asm.GetType(className, false) ?? asm.GetType("UnityEngine." + className, false);
                if (t != null && typeof(Component).IsAssignableFrom(t))
                {
                    found = t;
                    break;
                }
            }
            s_typeCache[className] = found;
            return found;
        }

        // The assemblies loaded beside the engine's own, where the scripts' classes are found.
        internal static IEnumerable<Assembly> Assemblies()
        {
            return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(EngineRuntime).Assembly).Assemblies;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in s_objects)
                {
                    if (!go.m_destroyed && go.transform.m_parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        if (slash < 0)
                            return go;
                        Transform t = go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                            return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in s_objects)
            {
                if (!go.m_destroyed && go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        /// <summary>The enabled scripts that draw a GUI, by class name.</summary>
        public static List<string> GUIScripts()
        {
            List<string> names = new List<string>();
            foreach (MonoBehaviour mb in s_behaviours)
            {
                if (!mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy && HasMessage(mb.GetType(), "OnGUI"))
                    names.Add(mb.GetType().Name);
            }
            return names;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_objects.ToArray();
        }

        // ---- messages ----

        internal static bool HasMessage(Type type, string name)
        {
            return FindMessage(type, name) != null;
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!s_messageCache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                s_messageCache[type] = methods;
            }
            MethodInfo found;
            if (methods.TryGetValue(name, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                    break;
            }
            methods[name] = found;
            return found;
        }

        internal static object InvokeMessage(Component target, string name, object arg)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null)
                return null;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                ReportException(e);
            }
            return null;
        }

        /// <summary>Calls a message method; one that returns IEnumerator runs as a coroutine.</summary>
        internal static void SendMessageTo(Component target, string name, object arg)
        {
            object result = InvokeMessage(target, name, arg);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null)
                StartCoroutine(mb, routine, null);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---- activation ----

        internal static void OnActivationChanged(GameObject go, bool wasActive)
        {
            if (go.m_isAsset || go.m_destroyed)
                return;
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive)
                return;
            if (isActive)
                Activate(go);
            else
                Deactivate(go, true);
        }

        private static void Activate(GameObject go)
        {
            if (!go.m_activeSelf || go.m_destroyed)
                return;
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_destroyed || !go.activeInHierarchy)
                    continue;
                if (!b.m_awoken)
                {
                    b.m_awoken = true;
                    SendMessageTo(b, "Awake", null);
                }
                if (b.enabled && !b.m_destroyed && go.activeInHierarchy)
                {
                    SendMessageTo(b, "OnEnable", null);
                    b.OnEngineEnable();
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                Activate(child.gameObject);
        }

        // OnDisable and the end of the coroutines for an object going inactive and its children
        // active in their own right. The object SetActive(false) was called on already has its own
        // flag cleared, so it comes as switchedOff.
        private static void Deactivate(GameObject go, bool switchedOff = false)
        {
            if (!go.m_activeSelf && !switchedOff)
                return;
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.m_destroyed)
                    continue;
                if (b.m_awoken && b.enabled)
                    SendMessageTo(b, "OnDisable", null);
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null)
                    StopCoroutines(mb, null);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                Deactivate(child.gameObject);
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                Debug.LogError("The Object you want to instantiate is null.");
                return null;
            }
            GameObject source = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
                source = sourceComponent.gameObject;
            if (source == null)
                return original.CloneAsset();

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null)
                    CopyComponent(from, (Component)pair.Value, map);
            }
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (rotation.HasValue)
                copy.transform.rotation = rotation.Value;
            MarkInScene(copy);
            if (copy.activeInHierarchy)
                Activate(copy);
            if (sourceComponent != null)
                return (Object)map[sourceComponent];
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.m_activeSelf = source.m_activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed)
                    continue;
                Component nc;
                try
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                }
                catch (TargetInvocationException e)
                {
                    ReportException(e.InnerException ?? e);
                    continue;
                }
                nc.m_gameObject = copy;
                copy.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void MarkInScene(GameObject go)
        {
            go.m_isAsset = false;
            s_objects.Add(go);
            foreach (Component c in go.m_components)
            {
                if (!(c is Transform))
                    Register(c);
            }
            foreach (Transform child in go.transform.m_children)
                MarkInScene(child.gameObject);
        }

        private static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            Func<object, object> remap = v => Remap(v, map);
            Behaviour fromBehaviour = from as Behaviour;
            if (fromBehaviour != null)
                ((Behaviour)to).SetEnabledSilently(fromBehaviour.enabled);
            if (from is MonoBehaviour)
            {
                // Only public, non-readonly fields are copied here, whatever their type. Unity's
                // Instantiate instead copies serialized fields, so it also copies private fields
                // marked SerializeField and skips public fields of types it cannot serialize.
                for (Type t = from.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly)
                            f.SetValue(to, remap(f.GetValue(from)));
                    }
                }
            }
            else
            {
                to.CopyFrom(from, remap);
            }
        }

        // Copies every field an engine component declares below Component.
        internal static void CopyEngineFields(Component from, Component to, Func<object, object> remap)
        {
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                        f.SetValue(to, remap(f.GetValue(from)));
                }
            }
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (map.TryGetValue(value, out mapped))
                return mapped;
            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    copy.SetValue(Remap(source.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f)
                s_pendingDestroys.Add(obj);
            else
                s_timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            DestroyNow(obj, true);
        }

        private static void DestroyNow(Object obj, bool sendMessages)
        {
            if (obj == null || obj.m_destroyed)
                return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                if (sendMessages && !go.m_isAsset && go.activeInHierarchy)
                    Deactivate(go);
                DestroyTree(go, sendMessages);
                Transform parent = go.transform.m_parent;
                if (parent != null)
                    parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            else if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                Behaviour b = component as Behaviour;
                GameObject owner = component.gameObject;
                if (b != null && sendMessages && !owner.m_isAsset)
                {
                    if (b.m_awoken && b.enabled && owner.activeInHierarchy)
                        SendMessageTo(b, "OnDisable", null);
                    if (b.m_awoken)
                        SendMessageTo(b, "OnDestroy", null);
                }
                Unregister(component);
                owner.m_components.Remove(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go, bool sendMessages)
        {
            if (go.m_destroyed)
                return;
            foreach (Transform child in go.transform.m_children.ToArray())
                DestroyTree(child.gameObject, sendMessages);
            foreach (Component c in go.m_components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (sendMessages && b != null && b.m_awoken && !b.m_destroyed)
                    SendMessageTo(b, "OnDestroy", null);
                Unregister(c);
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        private static void Unregister(Component c)
        {
            c.m_destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_behaviours.Remove(mb);
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
                s_guiDepths.Remove(mb);
            }
            if (c is ITicking)
                s_ticking.Remove(c);
            Collider col = c as Collider;
            if (col != null)
                Physics.Unregister(col);
        }

        private static void EndOfFrame()
        {
            for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_timedDestroys[i].Value <= Time.time)
                {
                    s_pendingDestroys.Add(s_timedDestroys[i].Key);
                    s_timedDestroys.RemoveAt(i);
                }
            }
            while (s_pendingDestroys.Count > 0)
            {
                Object[] due = s_pendingDestroys.ToArray();
                s_pendingDestroys.Clear();
                foreach (Object o in due)
                    DestroyNow(o);
            }
            if (s_pendingLevel != null)
            {
                string level = s_pendingLevel;
                s_pendingLevel = null;
                DoLoadLevel(level);
            }
        }

        // ---- levels ----

        internal static void RequestLoadLevel(string name)
        {
            s_pendingLevel = name;
        }

        private static void DoLoadLevel(string name)
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroyOnLoad)
                    DestroyNow(go);
            }
            s_timedDestroys.RemoveAll(p => Object.IsNull(p.Key));
            CreateSceneCamera();
            // A name not yet in the list is appended and gets the next index; for example, the
            // first new name gets index 3. Unity instead refuses to load a level that is not in
            // the build settings.
            int index = s_levelNames.IndexOf(name);
            if (index < 0)
            {
                s_levelNames.Add(name);
                index = s_levelNames.Count - 1;
            }
            Application.s_loadedLevelName = name;
            Application.s_loadedLevel = index;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed && mb.gameObject.activeInHierarchy && HasMessage(mb.GetType(), "OnLevelWasLoaded"))
                    SendMessageTo(mb, "OnLevelWasLoaded", index);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_owner = owner;
            co.m_routine = routine;
            co.m_methodName = methodName;
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            co.m_lastStepFrame = FrameCount;
            co.m_lastFixedStep = s_fixedSteps;
            bool more;
            try
            {
                more = co.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                ReportException(e);
                more = false;
            }
            if (!more)
            {
                co.m_done = true;
                s_coroutines.Remove(co);
                return;
            }
            WaitForSeconds wait = co.m_routine.Current as WaitForSeconds;
            if (wait != null)
                co.m_resumeTime = Time.time + wait.m_seconds;
        }

        private static void RunCoroutines(Phase phase)
        {
            bool progressed = true;
            while (progressed)
            {
                progressed = false;
                foreach (Coroutine co in s_coroutines.ToArray())
                {
                    if (co.m_done || co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy)
                        continue;
                    if (IsReady(co, phase))
                    {
                        Step(co);
                        progressed = true;
                    }
                }
            }
        }

        private static bool IsReady(Coroutine co, Phase phase)
        {
            object current = co.m_routine.Current;
            if (current is WaitForFixedUpdate)
                return phase == Phase.Fixed && co.m_lastFixedStep < s_fixedSteps;
            if (phase != Phase.Update)
                return false;
            if (current is Coroutine)
                return ((Coroutine)current).m_done;
            if (co.m_lastStepFrame >= FrameCount)
                return false;
            if (current is WaitForSeconds)
                return Time.time >= co.m_resumeTime;
            if (current is WWW)
                return ((WWW)current).isDone;
            return true;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_owner == (object)owner && (methodName == null || co.m_methodName == methodName))
                {
                    co.m_done = true;
                    s_coroutines.Remove(co);
                }
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            InvokeEntry e = new InvokeEntry();
            e.owner = owner;
            e.method = method;
            e.nextTime = Time.time + time;
            e.rate = rate;
            s_invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (e.owner.m_destroyed)
                {
                    s_invokes.Remove(e);
                    continue;
                }
                if (Time.time < e.nextTime || !e.owner.gameObject.activeInHierarchy)
                    continue;
                if (e.rate > 0f)
                    e.nextTime += e.rate;
                else
                    s_invokes.Remove(e);
                SendMessageTo(e.owner, e.method, null);
            }
        }

        // ---- GUI ----

        private static void RunGUI()
        {
            List<MonoBehaviour> guiBehaviours = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in s_behaviours)
            {
                if (!mb.m_destroyed && mb.enabled && mb.m_started && mb.gameObject.activeInHierarchy && HasMessage(mb.GetType(), "OnGUI"))
                    guiBehaviours.Add(mb);
            }
            // Lower depth is drawn on top; at equal depth the later script is drawn last.
            List<MonoBehaviour> drawOrder = new List<MonoBehaviour>(guiBehaviours);
            drawOrder.Sort((a, b) =>
            {
                int c = GetDepth(b).CompareTo(GetDepth(a));
                return c != 0 ? c : guiBehaviours.IndexOf(a).CompareTo(guiBehaviours.IndexOf(b));
            });
            // This stub runs at most two passes: a MouseUp pass when a click is pending, then a
            // Repaint pass. Neither is preceded by a Layout pass, unlike Unity, which sends OnGUI
            // a Layout event ahead of each other event.
            if (Input.s_pendingClick.HasValue)
            {
                GUI.BeginPass(EventType.MouseUp, Input.s_pendingClick.Value);
                for (int i = drawOrder.Count - 1; i >= 0; i--)
                    CallOnGUI(drawOrder[i]);
                GUI.EndPass();
            }
            GUI.BeginPass(EventType.Repaint, null);
            foreach (MonoBehaviour mb in drawOrder)
                CallOnGUI(mb);
            GUI.EndPass();
        }

        private static int GetDepth(MonoBehaviour mb)
        {
            int depth;
            return s_guiDepths.TryGetValue(mb, out depth) ? depth : 0;
        }

        private static void CallOnGUI(MonoBehaviour mb)
        {
            if (mb.m_destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy)
                return;
            GUI.BeginScript();
            SendMessageTo(mb, "OnGUI", null);
            s_guiDepths[mb] = GUI.depth;
        }

        // ---- log ----

        internal static void WriteLog(string line)
        {
            if (LogPath == null)
                return;
            if (s_log == null)
            {
                s_log = new StreamWriter(new FileStream(LogPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
            }
            s_log.WriteLine(line);
        }

        private static void CloseLog()
        {
            if (s_log != null)
            {
                s_log.Dispose();
                s_log = null;
            }
        }
    }

    internal interface ITicking
    {
        void Tick(float deltaTime);
    }
}
