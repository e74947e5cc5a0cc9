// Stand-in for the Unity engine's core: objects, components, messages, coroutines, the frame loop
// and scenes. Unity is not on these machines; Host plays the part of the player that runs a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Object
    {
        private string _name;
        [NonSerialized] internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        // Unity's rule: a destroyed object equals null.
        public override bool Equals(object other)
        {
            return other == null ? _destroyed : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Host.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Host.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as GameObject) ?? ((Component)target).gameObject)._keep = true;
        }

        /// <summary>
        /// Only components are gathered, so asking for GameObject gives an empty array here, unlike
        /// Unity, which returns the game objects themselves.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            return Host.Objects.Where(o => includeInactive || o.activeInHierarchy).SelectMany(o => o._components).OfType<T>().ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _keep;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.Objects.Add(this);
            transform = (Transform)Host.Attach(this, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform), false);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                Host.Attach(this, type, true);
            }
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _activeSelf = value;
            Host.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Host.Attach(this, typeof(T), true);
        }

        public T GetComponent<T>()
        {
            return _components.Where(c => !c._destroyed).OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            var result = _components.Where(c => !c._destroyed).OfType<T>().ToList();
            foreach (var child in transform._children.Where(c => c.gameObject.activeInHierarchy))
            {
                result.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return result.ToArray();
        }

        /// <summary>
        /// Only a BoxCollider and a plain Renderer are added here, unlike Unity, whose primitive
        /// also gets a MeshFilter and a MeshRenderer.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<BoxCollider>();
            go.AddComponent<Renderer>().material = new Material { name = "Default-Material" };
            return go;
        }
    }

    public enum PrimitiveType
    {
        /// <summary>
        /// Cube is the only shape here, unlike Unity, which also has Sphere, Capsule, Cylinder,
        /// Plane and Quad.
        /// </summary>
        Cube = 3
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string type) : base("The " + type + " has been destroyed and can no longer be read.")
        {
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        // Unity's rule: a destroyed component's game object can no longer be read.
        public GameObject gameObject
        {
            get { return _destroyed ? throw new MissingReferenceException(GetType().Name) : _gameObject; }
            internal set { _gameObject = value; }
        }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain property here: setting it sends no OnEnable or OnDisable, unlike Unity, which
        /// sends them when the flag changes on an active object.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awake;
        [NonSerialized] internal bool _onEnabled;
        [NonSerialized] internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine._done = true;
            }
        }
    }

    /// <summary>
    /// A parent's rotation is not applied to its children: no parent turns in these scenes.
    /// </summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return _children.Count; } }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set { localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
        }

        /// <summary>
        /// Only the y angle is used, so pitch and roll are ignored here, unlike Unity, where
        /// forward and right follow the full rotation.
        /// </summary>
        public Vector3 forward
        {
            get { return new Vector3(Mathf.Sin(localEulerAngles.y * Mathf.Deg2Rad), 0, Mathf.Cos(localEulerAngles.y * Mathf.Deg2Rad)); }
        }

        public Vector3 right
        {
            get { return new Vector3(Mathf.Cos(localEulerAngles.y * Mathf.Deg2Rad), 0, -Mathf.Sin(localEulerAngles.y * Mathf.Deg2Rad)); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var worldPosition = position;
            var worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null)
            {
                _parent._children.Remove(this);
            }
            _parent = newParent;
            if (newParent != null)
            {
                newParent._children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
            Host.ActiveChanged(gameObject, was);
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal IEnumerator _routine;
        internal object _wait;
        internal double _resumeAt;
        internal int _steppedFrame;
        internal bool _done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true here, unlike Unity, where it turns true only when the operation finishes; a
        /// coroutine waiting on it resumes at the next frame's Update pass.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }

    public static class Time
    {
        internal static double _time;

        /// <summary>
        /// Always one sixtieth of a second, or 0.02 inside the fixed steps, unlike Unity, where it
        /// is measured from real frame times.
        /// </summary>
        public static float deltaTime { get; internal set; } = Host.FrameTime;
        /// <summary>
        /// Fixed and read-only here, unlike Unity, where fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return Host.Keys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return Host.MouseButtons.Contains(button);
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// True once, for the label that the host clicked.
        /// </summary>
        public static bool Button(string text)
        {
            if (Host.GuiClick != text)
            {
                return false;
            }
            Host.GuiClick = null;
            return true;
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Only stored; Host's frame loop ignores it, unlike Unity, where it ties frames to the
        /// display's refresh.
        /// </summary>
        public static int vSyncCount { get; set; }
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string _persistentDataPath;

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Only stored; Host's frame loop ignores it, unlike Unity, which caps its frame rate by
        /// it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed names here, unlike Unity, which reads them from the player settings.
        /// </summary>
        public static string companyName { get { return "DefaultCompany"; } }
        public static string productName { get { return "Game"; } }

        /// <summary>
        /// Where a Linux player keeps its data; settable for tests.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                if (string.IsNullOrEmpty(config))
                {
                    config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
                }
                return _persistentDataPath ?? Path.Combine(config, "unity3d", companyName, productName);
            }
            set { _persistentDataPath = value; }
        }

        /// <summary>
        /// Only logs the address here, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(message + string.Empty, string.Empty, LogType.Log);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>
        /// Art and sound are not part of the scripts: every asset is a blank placeholder named
        /// after its path.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).Name + ":" + path;
            if (!_assets.ContainsKey(key))
            {
                // A path that names no asset still yields a new object here, unlike Unity, which
                // returns null; the same type and path give back the same instance.
                var asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = path;
                _assets[key] = asset;
            }
            return (T)_assets[key];
        }
    }

    public static class Random
    {
        /// <summary>
        /// Backed by System.Random, so a seed passed to InitState gives other numbers than Unity's
        /// generator gives for the same seed.
        /// </summary>
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return max > min ? min + _random.Next(max - min) : min;
        }

        public static float Range(float min, float max)
        {
            return min + (float)(_random.Next(0x1000001) / (double)0x1000000) * (max - min);
        }
    }

    /// <summary>
    /// The host's part, which Unity's player plays: the scenes of the build settings, the frame
    /// loop, and the input it feeds. For the example and tests only.
    /// </summary>
    public static class Host
    {
        public const float FrameTime = 1f / 60;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        public static readonly HashSet<int> MouseButtons = new HashSet<int>();

        private static readonly List<KeyValuePair<string, Action>> _scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static string _activeScene = string.Empty;
        private static string _sceneToLoad;
        private static bool _building;
        private static bool _inFrame;
        private static int _frame;
        private static double _fixedTime;

        /// <summary>
        /// The label of the IMGUI button to click on the next OnGUI.
        /// </summary>
        public static string GuiClick { get; set; }

        internal static string ActiveScene { get { return _activeScene; } }

        public static void AddScene(string name, Action build)
        {
            _scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            _inFrame = true;
            _frame++;
            Time._time += FrameTime;
            RunStarts();
            while (_fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6)
            {
                _fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeCoroutines(true);
                Time.deltaTime = FrameTime;
            }
            RunStarts();
            // No LateUpdate pass follows Update here, unlike Unity, which sends it after every
            // Update.
            Broadcast("Update");
            ResumeCoroutines(false);
            DG.Tweening.DOTween.Update(FrameTime);
            // OnGUI is sent once per frame here, unlike Unity, which calls it for layout, repaint
            // and each input event; GuiClick is cleared right after, so a label not drawn in this
            // frame is never clicked.
            Broadcast("OnGUI");
            GuiClick = null;
            foreach (var obj in _toDestroy.ToList())
            {
                Destroy(obj, true);
            }
            _toDestroy.Clear();
            _inFrame = false;
            if (_sceneToLoad != null)
            {
                var scene = _sceneToLoad;
                _sceneToLoad = null;
                LoadScene(scene);
            }
        }

        /// <summary>
        /// Destroys every object, those kept across scenes too, and sets the time to 0.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null).ToList())
            {
                Destroy(go, true);
            }
            _coroutines.Clear();
            _toDestroy.Clear();
            DG.Tweening.DOTween.Update(-1);
            Keys.Clear();
            MouseButtons.Clear();
            GuiClick = null;
            _sceneToLoad = null;
            _activeScene = string.Empty;
            Time._time = _fixedTime = 0;
        }

        internal static void LoadScene(string name)
        {
            // A name not in the list throws InvalidOperationException here, unlike Unity, which
            // logs an error and loads nothing.
            var scene = _scenes.First(s => s.Key == name);
            if (_inFrame)
            {
                _sceneToLoad = name;
                return;
            }
            foreach (var go in Objects.Where(o => o.transform.parent == null && !o._keep).ToList())
            {
                Destroy(go, true);
            }
            _activeScene = name;
            _building = true;
            try
            {
                scene.Value();
            }
            finally
            {
                _building = false;
            }
            foreach (var go in Objects.ToList())
            {
                foreach (var behaviour in go._components.OfType<MonoBehaviour>().ToList())
                {
                    Wake(behaviour);
                }
            }
        }

        internal static string SceneName(int index)
        {
            return _scenes[index].Key;
        }

        internal static Component Attach(GameObject go, Type type, bool wake)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = go;
            go._components.Add(component);
            Physics.Register(component, true);
            if (wake && component is MonoBehaviour)
            {
                Wake((MonoBehaviour)component);
            }
            return component;
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (was != go.activeInHierarchy)
            {
                Notify(go, !was);
            }
        }

        private static void Notify(GameObject go, bool active)
        {
            foreach (var behaviour in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                {
                    Wake(behaviour);
                }
                else
                {
                    Sleep(behaviour);
                }
            }
            foreach (var child in go.transform._children.ToList().Where(c => c.gameObject._activeSelf))
            {
                Notify(child.gameObject, active);
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (_building || behaviour._destroyed || !behaviour.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!behaviour._awake)
            {
                behaviour._awake = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour._onEnabled && behaviour.gameObject.activeInHierarchy && !behaviour._destroyed)
            {
                behaviour._onEnabled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Sleep(MonoBehaviour behaviour)
        {
            foreach (var coroutine in _coroutines.Where(c => c._owner == behaviour))
            {
                coroutine._done = true;
            }
            if (behaviour._onEnabled)
            {
                behaviour._onEnabled = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            if (!immediate)
            {
                _toDestroy.Add(obj);
                return;
            }
            var go = obj as GameObject;
            if (go == null)
            {
                var component = obj as Component;
                if (component != null)
                {
                    if (component is MonoBehaviour)
                    {
                        Sleep((MonoBehaviour)component);
                        Send((MonoBehaviour)component, "OnDestroy");
                    }
                    component.gameObject._components.Remove(component);
                    Physics.Register(component, false);
                }
                obj._destroyed = true;
                return;
            }
            if (go.activeInHierarchy)
            {
                Notify(go, false);
            }
            foreach (var child in go.transform._children.ToList())
            {
                Destroy(child.gameObject, true);
            }
            foreach (var component in go._components.ToList())
            {
                Destroy(component, true);
            }
            go.transform._parent?._children.Remove(go.transform);
            go.transform._parent = null;
            Objects.Remove(go);
            go._destroyed = true;
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            if (message == "OnDestroy" && !behaviour._awake)
            {
                return;
            }
            var key = behaviour.GetType().FullName + "." + message;
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[key] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components).OfType<MonoBehaviour>()
                .Where(b => b._awake && b.enabled).ToList();
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in Behaviours())
            {
                if (behaviour.isActiveAndEnabled && !behaviour._destroyed)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static void RunStarts()
        {
            foreach (var behaviour in Behaviours().Where(b => !b._started))
            {
                behaviour._started = true;
                Send(behaviour, "Start");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { _owner = owner, _routine = routine };
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine._steppedFrame = _frame;
            try
            {
                if (!coroutine._routine.MoveNext())
                {
                    coroutine._done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine._done = true;
                Debug.LogException(e);
                return;
            }
            var wait = coroutine._routine.Current;
            if (wait is IEnumerator)
            {
                wait = StartCoroutine(coroutine._owner, (IEnumerator)wait);
            }
            if (wait is WaitForSeconds)
            {
                coroutine._resumeAt = Time._time + ((WaitForSeconds)wait)._seconds;
            }
            coroutine._wait = wait;
        }

        private static void ResumeCoroutines(bool fixedStep)
        {
            foreach (var coroutine in _coroutines.ToList())
            {
                if (coroutine._done)
                {
                    continue;
                }
                if (coroutine._owner == null || !coroutine._owner.gameObject.activeInHierarchy)
                {
                    coroutine._done = true;
                    continue;
                }
                var wait = coroutine._wait;
                bool ready = fixedStep
                    ? wait is WaitForFixedUpdate
                    : !(wait is WaitForFixedUpdate) && coroutine._steppedFrame < _frame
                      && (!(wait is WaitForSeconds) || Time._time >= coroutine._resumeAt - 1e-6)
                      && (!(wait is Coroutine) || ((Coroutine)wait)._done)
                      && (!(wait is AsyncOperation) || ((AsyncOperation)wait).isDone);
                if (ready)
                {
                    Step(coroutine);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static T Clone<T>(T original) where T : Object
        {
            var source = (original as GameObject) ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            copy.transform.position = source.transform.position;
            if (copy.activeInHierarchy)
            {
                Notify(copy, true);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType());
            go.tag = source.tag;
            go.layer = source.layer;
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source._components.Where(c => !(c is Transform)))
            {
                map[component] = Attach(go, component.GetType(), false);
            }
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform._children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies the serialized fields (the engine's own components: all their state), pointing
        /// references into the cloned hierarchy at their copies.
        /// </summary>
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool engine = type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((engine || field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly)
                    {
                        field.SetValue(copy, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            var obj = value as Object;
            if ((object)obj != null)
            {
                return map.TryGetValue(obj, out var copy) ? copy : obj;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            // Only generic lists get new instances; arrays and other objects are shared by the
            // copy and its source here, unlike Unity, which gives the clone its own copies of
            // serialized arrays and serializable classes.
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.LoadScene(Host.SceneName(sceneBuildIndex));
        }

        public static void LoadScene(string sceneName)
        {
            Host.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.ActiveScene };
        }
    }
}
