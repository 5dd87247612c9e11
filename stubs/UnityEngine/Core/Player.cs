// Stand-in for UnityEngine (Unity engine): the player loop, scenes and lifecycle messages, driven by the host (StandIn.Player). Not the real library.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal sealed class SceneRecord
    {
        internal string m_Name;
        internal bool m_Loaded;
    }

    public static class Player
    {
        private sealed class Invocation
        {
            internal MonoBehaviour m_Owner;
            internal string m_Method;
            internal double m_At;
        }

        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<SceneRecord> s_Scenes = new List<SceneRecord>();
        private static readonly SceneRecord s_DontDestroy = new SceneRecord { m_Name = "DontDestroyOnLoad", m_Loaded = true };
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        private static readonly List<Exception> s_Exceptions = new List<Exception>();
        private static readonly Dictionary<string, Dictionary<Type, MethodInfo>> s_Messages = new Dictionary<string, Dictionary<Type, MethodInfo>>();
        private static SceneRecord s_Active;
        private static SceneRecord s_Building;
        private static List<GameObject> s_BuildList;

        internal static event Action Resetting;

        public static bool QuitRequested { get; private set; }

        public static IReadOnlyList<Exception> Exceptions => s_Exceptions;

        // ---- host API ----

        public static void RegisterScene(string name, Action build)
        {
            s_Builders[name] = build;
        }

        public static void LoadFirstScene(string name)
        {
            if (!s_Builders.ContainsKey(name))
            {
                throw new ArgumentException("No scene builder registered for " + name);
            }
            LoadScene(name);
        }

        /// <summary>
        /// No FixedUpdate or LateUpdate message is sent in this loop, while Unity's player loop
        /// sends LateUpdate every frame and FixedUpdate zero or more times per frame.
        /// </summary>
        public static void Frame()
        {
            Time.Advance();
            StepOperations();
            RunStarts();
            SendToLive("Update", true);
            StepCoroutines();
            StepInvokes();
            // OnGUI is sent once per frame with no event here, while Unity calls it once per GUI
            // event, so at least a layout and a repaint call each frame.
            SendToLive("OnGUI", true);
            FlushDestroys();
            Input.EndFrame();
        }

        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameSeconds - 1e-6);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Focus(bool focus)
        {
            SendToLive("OnApplicationFocus", false, focus);
        }

        /// <summary>
        /// Only OnApplicationQuit is sent and a flag is set, so every object stays alive, whereas a
        /// quitting Unity player then disables and destroys its objects, sending OnDisable and
        /// OnDestroy.
        /// </summary>
        public static void Quit()
        {
            SendToLive("OnApplicationQuit", false);
            QuitRequested = true;
        }

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyTree(go);
                }
            }
            s_Objects.Clear();
            s_Scenes.Clear();
            s_Builders.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_Operations.Clear();
            s_Active = null;
            s_Building = null;
            s_BuildList = null;
            QuitRequested = false;
            Time.Reset();
            Resetting?.Invoke();
            s_Exceptions.Clear();
        }

        public static void MarkAsset(GameObject go)
        {
            go.m_Asset = true;
            SetScene(go, null);
        }

        public static void Validate(Object target)
        {
            Serialization.Fill(target);
            Send(target, "OnValidate");
        }

        public static void SetLayout(RectTransform rectTransform, Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot, Vector2 sizeDelta)
        {
            rectTransform.m_AnchorMin = anchorMin;
            rectTransform.m_AnchorMax = anchorMax;
            rectTransform.m_Pivot = pivot;
            rectTransform.m_SizeDelta = sizeDelta;
        }

        /// <summary>
        /// The whole name is compared here, so a name containing '/' matches only an object named
        /// that way, while Unity's GameObject.Find treats '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in s_Objects)
            {
                if (go.name == name && !go.m_Destroyed && !IsInert(go) && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Transform.m_Parent == null && !go.m_Destroyed && !IsInert(go))
                {
                    foreach (GameObject inTree in Subtree(go))
                    {
                        yield return inTree;
                    }
                }
            }
        }

        // ---- objects and lifecycle ----

        internal static SceneRecord ActiveScene
        {
            get
            {
                if (s_Active == null || !s_Active.m_Loaded)
                {
                    s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
                }
                return s_Active;
            }
        }

        internal static void Register(GameObject go, bool cloning)
        {
            s_Objects.Add(go);
            go.m_Scene = s_Building ?? ActiveScene;
            if (cloning)
            {
                go.m_Deferred = true;
            }
            else if (s_Building != null)
            {
                go.m_Deferred = true;
                s_BuildList.Add(go);
            }
        }

        internal static void FinishClone(GameObject root)
        {
            List<GameObject> tree = Subtree(root);
            if (s_Building != null)
            {
                s_BuildList.AddRange(tree);
                return;
            }
            foreach (GameObject go in tree)
            {
                go.m_Deferred = false;
            }
            Refresh(root);
        }

        internal static bool IsInert(GameObject go)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.m_Asset || t.m_GameObject.m_Deferred)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsDying(Component c)
        {
            if (c.m_PendingDestroy)
            {
                return true;
            }
            for (Transform t = c.m_GameObject.m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.m_PendingDestroy)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void SetScene(GameObject go, SceneRecord scene)
        {
            foreach (GameObject inTree in Subtree(go))
            {
                inTree.m_Scene = scene;
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (!go.m_Destroyed && !IsInert(go))
            {
                RefreshTree(go);
            }
        }

        private static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Wake(c);
            }
            if (!go.activeInHierarchy)
            {
                StopCoroutines(go);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                RefreshTree(child.m_GameObject);
            }
        }

        internal static void Wake(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go.m_Destroyed || IsInert(go))
            {
                return;
            }
            if (!c.m_Awoken && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            bool on = c.m_Awoken && !c.m_Destroyed && go.activeInHierarchy && c.IsEnabled;
            if (on && !c.m_EnableSent)
            {
                c.m_EnableSent = true;
                Send(c, "OnEnable");
            }
            else if (!on && c.m_EnableSent)
            {
                c.m_EnableSent = false;
                Send(c, "OnDisable");
            }
        }

        private static void RunStarts()
        {
            foreach (Component c in LiveComponents())
            {
                if (c.m_Awoken && !c.m_Started && c.IsEnabled && !c.m_Destroyed && !IsDying(c) && c.m_GameObject.activeInHierarchy)
                {
                    c.m_Started = true;
                    if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour behaviour)
                    {
                        StartCoroutine(behaviour, routine);
                    }
                }
            }
        }

        private static void SendToLive(string message, bool startedAndEnabled, params object[] args)
        {
            Dictionary<Type, MethodInfo> table = Table(message);
            foreach (Component c in LiveComponents())
            {
                MethodInfo method = FindMessage(table, c.GetType(), message, args);
                if (method != null && !c.m_Destroyed && c.m_Awoken && c.m_GameObject.activeInHierarchy && (!startedAndEnabled || (c.m_Started && c.IsEnabled)))
                {
                    Call(c, method, args);
                }
            }
        }

        private static List<Component> LiveComponents()
        {
            List<Component> live = new List<Component>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.m_Destroyed && go.activeInHierarchy && !IsInert(go))
                {
                    live.AddRange(go.m_Components);
                }
            }
            return live;
        }

        internal static IEnumerable<T> FindObjects<T>() where T : Object
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || IsInert(go) || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T found)
                {
                    yield return found;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is T component && !c.m_Destroyed)
                    {
                        yield return component;
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject root)
        {
            List<GameObject> tree = new List<GameObject> { root };
            for (int i = 0; i < tree.Count; i++)
            {
                foreach (Transform child in tree[i].m_Transform.m_Children)
                {
                    tree.Add(child.m_GameObject);
                }
            }
            return tree;
        }

        // ---- messages ----

        internal static object Send(object target, string message, params object[] args)
        {
            if (target is GameObject go)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed)
                    {
                        Send(c, message, args);
                    }
                }
                return null;
            }
            return Call(target, FindMessage(Table(message), target.GetType(), message, args), args);
        }

        private static object Call(object target, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static Dictionary<Type, MethodInfo> Table(string message)
        {
            if (!s_Messages.TryGetValue(message, out Dictionary<Type, MethodInfo> table))
            {
                table = new Dictionary<Type, MethodInfo>();
                s_Messages[message] = table;
            }
            return table;
        }

        private static MethodInfo FindMessage(Dictionary<Type, MethodInfo> table, Type type, string message, object[] args)
        {
            if (!table.TryGetValue(type, out MethodInfo method))
            {
                Type[] parameters = Array.ConvertAll(args, a => a?.GetType() ?? typeof(object));
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                table[type] = method;
            }
            return method;
        }

        internal static void LogException(Exception e)
        {
            s_Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            GameObject go = owner.m_GameObject;
            if (owner.m_Destroyed || IsInert(go) || !go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            s_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        private static void StepCoroutines()
        {
            bool firstPass = true;
            bool stepped = true;
            while (stepped)
            {
                stepped = false;
                foreach (Coroutine coroutine in s_Coroutines.ToArray())
                {
                    if (!coroutine.m_Done && coroutine.m_Owner.m_Destroyed)
                    {
                        coroutine.m_Done = true;
                    }
                    else if (!coroutine.m_Done && (firstPass || coroutine.m_Wait is Coroutine) && coroutine.Ready)
                    {
                        coroutine.Step();
                        stepped = true;
                    }
                }
                firstPass = false;
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Coroutines)
            {
                if (coroutine.m_Owner == (object)owner)
                {
                    coroutine.m_Done = true;
                }
            }
        }

        private static void StopCoroutines(GameObject go)
        {
            foreach (Coroutine coroutine in s_Coroutines)
            {
                if (coroutine.m_Owner.m_GameObject == (object)go)
                {
                    coroutine.m_Done = true;
                }
            }
        }

        private static void StepInvokes()
        {
            foreach (Invocation invocation in s_Invokes.ToArray())
            {
                if (Time.s_Time >= invocation.m_At - 1e-6)
                {
                    s_Invokes.Remove(invocation);
                    if (FindMessage(Table(invocation.m_Method), invocation.m_Owner.GetType(), invocation.m_Method, Array.Empty<object>()) == null)
                    {
                        Console.Error.WriteLine("Trying to Invoke method: " + invocation.m_Owner.GetType().Name + "." + invocation.m_Method + " couldn't be called.");
                    }
                    else if (!invocation.m_Owner.m_Destroyed)
                    {
                        Send(invocation.m_Owner, invocation.m_Method);
                    }
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Invocation { m_Owner = owner, m_Method = method, m_At = Time.s_Time + time });
        }

        // ---- destruction ----

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj) || obj.m_PendingDestroy)
            {
                return;
            }
            obj.m_PendingDestroy = true;
            s_DestroyQueue.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    switch (obj)
                    {
                        case GameObject go:
                            DestroyTree(go);
                            break;
                        case Transform transform:
                            Console.Error.WriteLine("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                            transform.m_PendingDestroy = false;
                            break;
                        case Component component:
                            DestroyComponent(component);
                            break;
                        default:
                            obj.m_Destroyed = true;
                            break;
                    }
                }
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c.m_EnableSent)
            {
                c.m_EnableSent = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
            }
            if (c.m_Awoken)
            {
                Send(c, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        private static void DestroyTree(GameObject root)
        {
            if (root.m_Destroyed)
            {
                return;
            }
            List<GameObject> tree = Subtree(root);
            foreach (GameObject go in tree)
            {
                StopCoroutines(go);
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_EnableSent)
                    {
                        c.m_EnableSent = false;
                        Send(c, "OnDisable");
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed)
                    {
                        Send(c, "OnDestroy");
                    }
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
            }
            root.m_Transform.m_Parent?.m_Children.Remove(root.m_Transform);
            s_Objects.RemoveAll(go => go.m_Destroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null || go.m_Transform.m_Parent != null)
            {
                Console.Error.WriteLine("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (!go.m_Asset)
            {
                SetScene(go, s_DontDestroy);
            }
        }

        // ---- scenes ----

        private static void LoadScene(string name)
        {
            SceneRecord scene = new SceneRecord { m_Name = name };
            s_Scenes.Add(scene);
            SceneRecord outerScene = s_Building;
            List<GameObject> outerList = s_BuildList;
            s_Building = scene;
            s_BuildList = new List<GameObject>();
            List<GameObject> built = s_BuildList;
            try
            {
                s_Builders[name]();
            }
            finally
            {
                s_Building = outerScene;
                s_BuildList = outerList;
            }
            scene.m_Loaded = true;
            foreach (GameObject go in built)
            {
                go.m_Deferred = false;
            }
            foreach (GameObject go in built)
            {
                Refresh(go);
            }
        }

        private static void UnloadScene(SceneRecord scene)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Scene == scene && go.m_Transform.m_Parent == null)
                {
                    DestroyTree(go);
                }
            }
            scene.m_Loaded = false;
            s_Scenes.Remove(scene);
        }

        internal static AsyncOperation QueueLoad(string name)
        {
            if (!s_Builders.ContainsKey(name))
            {
                Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation operation = new AsyncOperation { m_IsLoad = true, m_Complete = () => LoadScene(name) };
            s_Operations.Add(operation);
            return operation;
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            SceneRecord scene = s_Scenes.Find(s => s.m_Name == name);
            if (scene == null || s_Scenes.Count < 2)
            {
                Console.Error.WriteLine(scene == null ? "Scene to unload is invalid" : "Unloading the last loaded scene " + name + " is not supported");
                return null;
            }
            AsyncOperation operation = new AsyncOperation { m_Complete = () => UnloadScene(scene) };
            s_Operations.Add(operation);
            return operation;
        }

        private static void StepOperations()
        {
            if (s_Operations.Count == 0)
            {
                return;
            }
            AsyncOperation operation = s_Operations[0];
            if (operation.m_IsLoad && operation.m_Progress < 0.9f)
            {
                operation.m_Progress = 0.9f;
                return;
            }
            if (operation.m_IsLoad && !operation.allowSceneActivation)
            {
                return;
            }
            s_Operations.RemoveAt(0);
            operation.m_Complete();
            operation.m_Progress = 1f;
            operation.m_IsDone = true;
        }
    }
}
