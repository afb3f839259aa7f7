// A plain stand-in for the Unity engine, not Unity itself: only the members the game's scripts
// call, plus what the start and the tests need to act as the engine (the build list of scenes,
// stepping one frame, holding a key, AddComponent, SendMessage, activeSelf, tag, DeleteAll).
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        internal static List<GameObject> scene = new();
        readonly List<Component> components = new();
        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) { this.name = name; scene.Add(this); }
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        internal IEnumerable<MonoBehaviour> behaviours => components.OfType<MonoBehaviour>();
        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(o => o.activeSelf && o.tag == tag);

        /// <summary>Calls the named method, of any access, on each behaviour of an active object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (activeSelf)
                foreach (var behaviour in behaviours.ToList()) behaviour.Call(methodName, value);
        }
    }

    public class Component { public GameObject gameObject { get; internal set; } }
    public class Collider : Component { public bool enabled = true; }
    public class BoxCollider : Collider { }
    public class Sprite { public string name; }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        readonly List<(string method, float time)> invokes = new();
        public void Invoke(string methodName, float time) => invokes.Add((methodName, time));

        internal void Call(string method, object value = null)
        {
            var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // As Unity does, an exception in a script is logged and the frame goes on.
            try { m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        internal void RunInvokes()
        {
            for (int i = 0; i < invokes.Count; i++)
            {
                invokes[i] = (invokes[i].method, invokes[i].time - Time.deltaTime);
                if (invokes[i].time > 0) continue;
                var method = invokes[i].method;
                invokes.RemoveAt(i--);
                Call(method);
            }
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new();
        public static int GetInt(string key) => values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new();
        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
    }

    public static class Mathf
    {
        public static float Floor(float f) => MathF.Floor(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            quitting?.Invoke();
        }
    }

    public static class AudioListener { public static bool pause; }

    public static class Random { }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour { public string text = ""; }
    public class Image : MonoBehaviour { public Sprite sprite; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The scenes in build order, each with the code that makes its objects.</summary>
        public static readonly List<(string name, Action build)> buildScenes = new();
        static Scene active;
        static int? pending;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(buildScenes.FindIndex(s => s.name == sceneName));
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        /// <summary>
        /// Plays one frame of the given seconds: loads a pending scene (OnDestroy on the old scene's
        /// behaviours that woke), then calls Awake, then Start, then Update and due Invokes on the
        /// behaviours of active objects.
        /// </summary>
        public static void PlayFrame(float seconds)
        {
            if (pending is int index)
            {
                pending = null;
                foreach (var b in GameObject.scene.SelectMany(o => o.behaviours).Where(b => b.awoken)) b.Call("OnDestroy");
                GameObject.scene = new();
                active = new Scene { name = buildScenes[index].name, buildIndex = index };
                buildScenes[index].build();
            }
            Time.deltaTime = seconds * Time.timeScale;
            foreach (var b in Live().Where(b => !b.awoken).ToList()) { b.awoken = true; b.Call("Awake"); }
            foreach (var b in Live().Where(b => !b.started).ToList()) { b.started = true; b.Call("Start"); }
            foreach (var b in Live().ToList())
                if (b.started && b.gameObject.activeSelf) { b.Call("Update"); b.RunInvokes(); }
        }

        static IEnumerable<MonoBehaviour> Live() => GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.behaviours);
    }
}
