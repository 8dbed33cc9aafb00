// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not Unity,
// only the members that the game calls, plus Engine, the loop that host/ and the tests run frame by
// frame on a clock of their own. Devices and the browser print one line of what they would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static List<(Object target, float at)> destroys = new List<(Object, float)>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float at;
        }

        // A new scene on a fresh start of the program: nothing left of the last one, saves read again.
        public static void Reset()
        {
            scene.Clear();
            routines.Clear();
            destroys.Clear();
            Time.time = 0f;
            PlayerPrefs.Reload();
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end;)
            {
                Frame(0.02f);
            }
        }

        // Awake of every new script of the active objects, then their Start; then the clock moves on,
        // due coroutines resume and due Destroys happen.
        public static void Frame(float deltaTime)
        {
            // Unlike Unity's frame, no Update, LateUpdate or OnEnable is ever called; Awake and
            // Start both run within one Frame call.
            for (int stage = 1; stage <= 2; stage++)
            {
                foreach (GameObject gameObject in scene.ToArray())
                {
                    foreach (Component component in gameObject.components.ToArray())
                    {
                        if (gameObject.activeSelf && component is MonoBehaviour script && script.stage == stage - 1 && !script.destroyed)
                        {
                            script.stage = stage;
                            Call(script, stage == 1 ? "Awake" : "Start");
                        }
                    }
                }
            }
            Time.time += deltaTime;
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.at <= Time.time)
                {
                    Step(routine);
                }
            }
            foreach (var destroy in destroys.ToArray())
            {
                if (destroy.at <= Time.time)
                {
                    destroys.Remove(destroy);
                    Object.Destroy(destroy.target);
                }
            }
        }

        internal static object Call(object target, string method)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }

        internal static void Step(Routine routine)
        {
            if (routine.owner.destroyed || !routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.at = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            if (!routines.Contains(routine))
            {
                routines.Add(routine);
            }
        }

        internal static void DestroyLater(Object target, float delay)
        {
            destroys.Add((target, Time.time + delay));
        }
    }

    /// <summary>
    /// Unity's Object overloads == so that a destroyed object equals null; this one does not, so a
    /// kept reference stays non-null after Destroy.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// Unity copies the original's active state and runs the clone's Awake inside Instantiate;
        /// here the clone is always active, gets shallow MemberwiseClone copies of the components,
        /// and wakes at the next Engine.Frame.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour script)
                {
                    script.stage = 0;
                }
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(Object target, float delay = 0f)
        {
            if (delay > 0f)
            {
                Engine.DestroyLater(target, delay);
                return;
            }
            // Unity defers even an undelayed Destroy to the end of the frame and calls OnDestroy;
            // here the target goes at once, with no OnDestroy.
            target.destroyed = true;
            if (target is GameObject gameObject)
            {
                Engine.scene.Remove(gameObject);
                gameObject.components.ForEach(component => component.destroyed = true);
            }
            else if (target is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform = new Transform();
        internal List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            Engine.scene.Add(this);
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.Find(gameObject => gameObject.activeSelf && gameObject.name == name);
        }

        /// <summary>
        /// Unlike Unity, switching on calls no Awake or OnEnable here; a script that has not yet
        /// woken gets Awake and Start at the next Engine.Frame.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.Find(component => component is T) as T;
        }

        /// <summary>
        /// Unity calls Awake inside AddComponent on an active object; here it waits for the next
        /// Engine.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        // 0 new, 1 awoken, 2 started.
        internal int stage;

        public void StartCoroutine(IEnumerator routine)
        {
            // Returns no Coroutine handle, unlike Unity, and any yielded value other than
            // WaitForSeconds, a nested coroutine included, resumes one frame later instead of
            // being waited on.
            Engine.Step(new Engine.Routine { owner = this, body = routine });
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.Call(this, methodName));
        }
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    }

    public struct Quaternion { }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Component
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("[audio] plays " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("[audio] plays once " + oneShot.name);
        }
    }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        // Both ends included, as Unity's float Range.
        public static float Range(float min, float max)
        {
            return min + (max - min) * random.Next(0x1000001) / 0x1000000;
        }
    }

    // Kept in a file in the working directory, so that a saved game outlives the program.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs => prefs ??= File.Exists(FileName)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName))
            : new Dictionary<string, string>();

        internal static void Reload()
        {
            prefs = null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = value.ToString();
        }

        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
        }

        /// <summary>
        /// Unity also writes PlayerPrefs on a normal quit; here values set after the last Save are
        /// lost at the next Engine.Reset.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(FileName, JsonSerializer.Serialize(Prefs));
        }
    }

    // Loads from the Resources folder copied beside the build: a Sprite where an image of that path
    // exists, any other asset from a JSON file of its fields, null where there is nothing.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T) == typeof(Sprite))
            {
                return File.Exists(file + ".png") ? new Sprite { name = path } as T : null;
            }
            return File.Exists(file + ".json")
                ? JsonSerializer.Deserialize<T>(File.ReadAllText(file + ".json"), new JsonSerializerOptions { IncludeFields = true })
                : null;
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            Console.WriteLine("[browser] opens " + url);
        }
    }

    public enum AndroidActivityIndicatorStyle { Large }

    public static class Handheld
    {
        private static AndroidActivityIndicatorStyle style;

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle value)
        {
            style = value;
        }

        public static void StartActivityIndicator()
        {
            Console.WriteLine("[device] activity indicator spins, " + style);
        }
    }

    public class WWW
    {
        public static string EscapeURL(string text)
        {
            return System.Net.WebUtility.UrlEncode(text);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        private float fill = 1f;

        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0f, 1f);
        }
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement { }
