// Stand-in for the Unity engine, the game's host: the members that src/ calls, plus the frame call
// and the scene builders that the host (example/) drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Unity defers destruction to the end of the frame and also destroys a component passed
        /// in; this stub removes a GameObject from the scene at once and does nothing for a
        /// component.
        /// </summary>
        public static void Destroy(Object obj) => SceneManager.objects.Remove(obj as GameObject);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            // Unity names the copy with a "(Clone)" suffix and keeps an inactive original's copy
            // inactive; this stub keeps the name and always gives an active copy, holding shallow
            // copies of the components, which carry over the source's awoken and started flags.
            var copy = new GameObject(source.name) { tag = source.tag };
            copy.components.Clear();
            foreach (var component in source.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return SceneManager.objects.Where(g => g.activeSelf)
                .SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public string tag;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            SceneManager.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform => GetComponent<Transform>();
        public GameObject gameObject => this;

        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake inside AddComponent on an active object; this stub waits until the
            // next Frame.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (SceneManager.Step(routine))
            {
                SceneManager.routines.Add((this, routine));
            }
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)SceneManager.Method(this, methodName).Invoke(this, null));
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;

        // Rotation is not modelled: the translation is taken in world space.
        public void Translate(Vector3 translation) => position += translation;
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

        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Quaternion
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool freezeRotation;
        internal readonly HashSet<GameObject> touching = new HashSet<GameObject>();
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }

    // No clip is modelled: a sound plays from its start until it is stopped.
    public class AudioSource : Behaviour
    {
        float playsFrom = float.PositiveInfinity;

        public bool isPlaying => Time.realtimeSinceStartup >= playsFrom;

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay) => playsFrom = Time.realtimeSinceStartup + delay;

        public void Stop() => playsFrom = float.PositiveInfinity;
    }

    public static class Time
    {
        public static float timeScale = 1f, deltaTime, time, realtimeSinceStartup;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (max - min) * random.Next(16777217) / 16777216f;

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum ScreenOrientation
    {
        AutoRotation = 5
    }

    public static class Screen
    {
        public static bool fullScreen = true;
        public static ScreenOrientation orientation;
        public static int width, height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) => level = index;

        public static int GetQualityLevel() => level;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// In a built player, Unity's Quit ends the application; this stub only raises quitting,
        /// and the caller keeps running.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    // The form is POSTed when the WWW is made.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        public readonly bool isDone;
        public readonly string text, error;

        /// <summary>
        /// Unity's WWW completes in the background; this stub sends the POST and waits for the
        /// reply inside the constructor, so isDone is already true on return.
        /// </summary>
        public WWW(string url, WWWForm form)
        {
            try
            {
                var response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                text = response.Content.ReadAsStringAsync().Result;
                error = response.IsSuccessStatusCode ? null : response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
            isDone = true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => exposed[name] = value;

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host registers a builder for each scene name.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour, IEnumerator)> routines = new List<(MonoBehaviour, IEnumerator)>();

        public static void LoadScene(string sceneName)
        {
            // Unity finishes loading a scene on a later frame; this stub clears and rebuilds the
            // scene before returning, so objects made after the call in the same method are lost.
            var build = builders[sceneName];
            objects.Clear();
            routines.Clear();
            build();
        }

        // A frame: coroutines resume, scripts wake and start, bodies move and touch, scripts update.
        public static void Frame(float seconds)
        {
            Time.realtimeSinceStartup += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var (script, routine) in routines.ToArray())
            {
                if (!Live(script) || !Step(routine))
                {
                    routines.Remove((script, routine));
                }
            }
            foreach (var script in Scripts().Where(s => !s.awoken && Live(s)))
            {
                script.awoken = true;
                Call(script, "Awake");
            }
            foreach (var script in Scripts().Where(s => s.enabled && !s.started && Live(s)))
            {
                script.started = true;
                Call(script, "Start");
            }
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.deltaTime;
                foreach (var other in Object.FindObjectsOfType<GameObject>())
                {
                    Vector3 a = body.transform.position, b = other.transform.position;
                    // Unlike Unity, which needs colliders, this stub counts any active GameObject
                    // within 1 unit on every axis as a hit, once per overlap.
                    if (other == body.gameObject || Math.Abs(a.x - b.x) > 1 || Math.Abs(a.y - b.y) > 1 || Math.Abs(a.z - b.z) > 1)
                    {
                        body.touching.Remove(other);
                    }
                    else if (body.touching.Add(other))
                    {
                        Collide(body.gameObject, other);
                        Collide(other, body.gameObject);
                    }
                }
            }
            foreach (var script in Scripts().Where(s => s.enabled && s.started && Live(s)))
            {
                Call(script, "Update");
            }
        }

        static MonoBehaviour[] Scripts() => Object.FindObjectsOfType<MonoBehaviour>();

        static bool Live(MonoBehaviour script) => script.gameObject.activeSelf && objects.Contains(script.gameObject);

        internal static MethodInfo Method(object target, string name) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        // As in Unity, an exception from a script is written out and the frame goes on.
        static void Call(MonoBehaviour script, string name, params object[] args)
        {
            try
            {
                Method(script, name)?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        internal static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        static void Collide(GameObject target, GameObject other)
        {
            foreach (var script in target.components.OfType<MonoBehaviour>().ToList())
            {
                Call(script, "OnCollisionEnter", new Collision { gameObject = other });
            }
        }
    }
}
