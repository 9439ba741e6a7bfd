// Stand-in for the Unity engine (not served by any registry): objects, components, the
// MonoBehaviour life, frames and coroutines, application state, logging and resources, with only
// the members the client calls. Engine is the host's side: it runs a frame and clears the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public enum HideFlags
    {
        None,
        DontSave
    }

    public class Object
    {
        internal bool _destroyed;

        public virtual string name { get; set; }

        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(Live(a), Live(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static Object Live(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed ? null : o;
        }

        /// <summary>
        /// Unity copies any Object and names the copy with "(Clone)" appended. This stub accepts
        /// only a GameObject, since any other type throws on the cast, and keeps the original name.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var copy = ((GameObject)original).Clone();
            if (copy.activeInHierarchy)
            {
                copy.Propagate(true);
            }
            return copy;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The stand-in loads no scenes, so every object already lives until it is destroyed.
        }

        /// <summary>
        /// Unity destroys at the end of the frame and removes a destroyed component from its
        /// object. Here destruction happens at once, and a destroyed component stays in the list,
        /// merely comparing equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (ReferenceEquals(go, null))
            {
                obj._destroyed = true;
                return;
            }
            if (go.activeInHierarchy)
            {
                go.Propagate(false);
            }
            go.transform.SetParent(null);
            go.DestroyTree();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        private bool _activeSelf = true;

        private bool _inScene;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _inScene = inScene;
            if (inScene)
            {
                scene.Add(this);
            }
            AddComponent<Transform>();
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only a plain name is matched here, while Unity also accepts a path with "/" separators.
        /// </summary>
        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Propagate(!wasActive);
            }
        }

        internal void Propagate(bool active)
        {
            if (!_inScene)
            {
                return;
            }
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (active)
                {
                    behaviour.Activate();
                }
                else if (behaviour.enabled)
                {
                    behaviour.Invoke("OnDisable", null);
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.Propagate(active);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && _inScene && activeInHierarchy)
            {
                behaviour.Activate();
            }
            return component;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            var newTransform = component as Transform;
            if (newTransform != null)
            {
                // A RectTransform takes the place of the Transform, keeping parent and children.
                if (transform != null)
                {
                    newTransform.TakePlaceOf(transform);
                    components.Remove(transform);
                }
                transform = newTransform;
            }
            components.Add(component);
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var component in components.ToArray())
            {
                received |= component.Invoke(methodName, new[] { value });
            }
            if (!received)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        internal GameObject Clone()
        {
            var copy = new GameObject(name, true);
            copy._activeSelf = _activeSelf;
            foreach (var component in components)
            {
                copy.Attach(component.Copy());
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Clone().transform.SetParent(copy.transform);
            }
            return copy;
        }

        internal void DestroyTree()
        {
            foreach (var child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (var component in components)
            {
                component.Invoke("OnDestroy", null);
                component._destroyed = true;
            }
            scene.Remove(this);
            _destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// MemberwiseClone keeps references to the original's objects unless a type overrides Copy.
        /// Unity's Instantiate instead points references inside the copied hierarchy at the copies.
        /// </summary>
        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }

        /// <summary>
        /// Calls the named method, private ones too, as the engine reaches scripts by name; false
        /// when this component has no such method.
        /// </summary>
        internal bool Invoke(string methodName, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                var method = type.GetMethod(methodName, flags);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return true;
            }
            return false;
        }
    }

    public class MonoBehaviour : Component
    {
        private bool _enabled = true;

        internal bool awoken;

        internal bool started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy)
                {
                    Invoke(value ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Invoke("Awake", null);
            }
            if (_enabled)
            {
                Invoke("OnEnable", null);
            }
        }

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object; this stub starts it anyway,
        /// and RunFrame drops it on the next frame.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.MoveNext())
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;

        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();

        internal object current;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        /// <summary>
        /// Runs to the next yield; a yielded IEnumerator runs nested. False once finished.
        /// </summary>
        internal bool MoveNext()
        {
            while (_stack.Count > 0)
            {
                var top = _stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        _stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    _stack.Push(nested);
                    continue;
                }
                current = top.Current;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: what the engine's player loop would do.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// One frame: Start where it is due, Update, then the coroutines whose wait is over.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = GameObject.scene.Where(go => go.activeInHierarchy)
                                             .SelectMany(go => go.components.OfType<MonoBehaviour>())
                                             .Where(b => b.enabled).ToArray();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Invoke("Start", null);
            }
            foreach (var behaviour in behaviours)
            {
                behaviour.Invoke("Update", null);
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                var www = coroutine.current as WWW;
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(coroutine);
                }
                else if ((www == null || www.isDone) && !coroutine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Destroys every object and stops every coroutine, for a fresh start.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in GameObject.scene.Where(go => go.transform.parent == null).ToArray())
            {
                Object.Destroy(go);
            }
            coroutines.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here, while Unity reports the real screen.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    /// <summary>
    /// The platform and the data paths are set by the host.
    /// </summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath;

        public static string dataPath;

        public static string streamingAssetsPath;

        /// <summary>
        /// The version is fixed here, while Unity reads it from the player settings.
        /// </summary>
        public static string version = "1.0.0";

        public static event Action quitting;

        public static bool isEditor
        {
            get
            {
                return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor
                       || platform == RuntimePlatform.LinuxEditor;
            }
        }

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Here Quit only raises quitting, while Unity's Quit also ends the player.
        /// </summary>
        public static void Quit()
        {
            if (quitting != null)
            {
                quitting();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>
    /// Loads from the Resources folder beside the program: a text file as a TextAsset, a
    /// `.prefab` view as a GameObject. A view holds a line per object: its path under the root,
    /// its component types and, optionally, its width and height.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Unity loads assets built from the project's Resources folders. This stub reads a
        /// Resources folder beside the program instead: any type other than GameObject gives a
        /// TextAsset from the first file with that name and any extension, and a view comes from
        /// the stub's own .prefab text format.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (systemTypeInstance == typeof(GameObject))
            {
                return File.Exists(file + ".prefab") ? LoadView(file + ".prefab") : null;
            }
            var found = Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*");
            return found.Length == 0 ? null : new TextAsset(File.ReadAllText(found[0]));
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Nothing is cached: every Load reads its file again.
        }

        private static GameObject LoadView(string file)
        {
            var root = new GameObject(Path.GetFileNameWithoutExtension(file), false);
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }
                var go = root;
                foreach (var name in parts[0].Split('/'))
                {
                    var child = go.transform.Find(name);
                    if (child == null)
                    {
                        child = new GameObject(name, false).transform;
                        child.SetParent(go.transform);
                    }
                    go = child.gameObject;
                }
                var size = new List<float>();
                foreach (var part in parts.Skip(1))
                {
                    float number;
                    if (float.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        size.Add(number);
                        continue;
                    }
                    var assembly = typeof(GameObject).Assembly;
                    go.AddComponent(assembly.GetType("UnityEngine." + part) ?? assembly.GetType("UnityEngine.UI." + part, true));
                }
                if (size.Count == 2)
                {
                    go.GetComponent<RectTransform>().sizeDelta = new Vector2(size[0], size[1]);
                }
            }
            return root;
        }
    }
}
