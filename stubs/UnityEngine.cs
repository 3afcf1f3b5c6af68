// Stand-in of the Unity runtime (namespace UnityEngine): only the members that src/ calls, doing
// for them what Unity does. The frame loop, the screen and the keyboard are in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Equals is reference equality here, so a destroyed object's Equals(null) is false, unlike
        /// Unity, where Equals compares as == does.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            Host.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        /// <summary>
        /// Copies the GameObject of original with its children and components; references that
        /// point inside the copied tree are pointed at the copy, and each UnityEvent starts empty.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            source.Copy(copies).name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                {
                    continue;
                }
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    if (type == typeof(Component) || type == typeof(MonoBehaviour))
                    {
                        continue;
                    }
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        if (value is Object inside && copies.ContainsKey(inside))
                        {
                            value = copies[inside];
                        }
                        else if (value is Events.UnityEvent)
                        {
                            value = new Events.UnityEvent();
                        }
                        // Each value is assigned as is, so a List held by the original is shared
                        // with the copy, unlike Unity, which gives a clone its own serialized
                        // lists.
                        field.SetValue(pair.Value, value);
                    }
                }
            }
            // No Awake runs here; the copy is awoken at the host's next frame, unlike Unity, which
            // awakes an active copy before Instantiate returns.
            return (T)copies[original];
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Joins the loaded scene. A RectTransform among the types takes the place of the Transform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Host.roots.Add(this);
            foreach (Type type in components.Where(type => !typeof(Transform).IsAssignableFrom(type)))
            {
                Add((Component)Activator.CreateInstance(type));
            }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes, unlike Unity, which calls Awake and OnEnable or OnDisable at
            // once; here that waits for the next frame.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // The new component is awoken at the next host frame, not during this call as in
            // Unity.
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is Transform added)
            {
                transform = added;
            }
            if (component is MonoBehaviour behaviour)
            {
                Host.behaviours.Add(behaviour);
            }
            return component;
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(name, components.Select(component => component.GetType()).ToArray());
            copy.activeSelf = activeSelf;
            copies[this] = copy;
            for (int i = 0; i < components.Count; i++)
            {
                copies[components[i]] = copy.components[i];
            }
            foreach (Transform child in transform)
            {
                child.gameObject.Copy(copies).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Depth first, this object first; inactive objects are skipped.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!gameObject.activeInHierarchy)
            {
                return default;
            }
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found != null)
                {
                    break;
                }
                found = child.GetComponentInChildren<T>();
            }
            return found;
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        // Counts the changes that the screen shows, so it prints only what was set since.
        internal int version;

        public bool enabled
        {
            get { return on; }
            set { on = value; version++; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object, unlike Unity, which refuses to start a coroutine
            // there.
            return Host.StartCoroutine(this, routine);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int resumeFrame;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string name)
        {
            // Matches a direct child's name only; Unity also takes a path such as a/b.
            return children.FirstOrDefault(child => child.gameObject.name == name);
        }

        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            Host.roots.Remove(gameObject);
            parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Host.roots.Add(gameObject);
            }
        }

        // The direct children, as they are when the loop starts.
        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>
    /// The sound device's stand-in: Play prints a line; a clip plays for its length, or for ever
    /// when it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// Stored but never read, so it changes nothing here, unlike Unity's volume.
        /// </summary>
        public float volume = 1;
        public bool loop;
        Stopwatch playing;

        public bool isPlaying
        {
            get { return playing != null && (loop || playing.Elapsed.TotalSeconds < clip.length); }
        }

        public void Play()
        {
            playing = Stopwatch.StartNew();
            // A null clip throws here on clip.name, unlike Unity, where Play with no clip plays
            // nothing.
            Host.screen.WriteLine("(sound: " + clip.name + (loop ? ", looping)" : ", once)"));
        }

        public void Stop()
        {
            playing = null;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    /// <summary>
    /// Reads Assets/Resources, copied beside the built program: an asset is named by its file name
    /// without the extension; a Sprite is a .png, an AudioClip a .wav, a TextAsset a .txt.
    /// </summary>
    public static class Resources
    {
        static readonly string resources = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
        static readonly Dictionary<Type, string> extensions = new Dictionary<Type, string>
        {
            { typeof(Sprite), ".png" },
            { typeof(AudioClip), ".wav" },
            { typeof(TextAsset), ".txt" },
        };

        public static T Load<T>(string path) where T : Object
        {
            // A type other than the three keys throws KeyNotFoundException here, unlike Unity,
            // which loads any asset type.
            string file = Path.Combine(resources, path + extensions[typeof(T)]);
            return File.Exists(file) ? Read<T>(file) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(resources, path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            return Directory.GetFiles(folder, "*" + extensions[typeof(T)], SearchOption.AllDirectories)
                .OrderBy(file => file, StringComparer.Ordinal).Select(Read<T>).ToArray();
        }

        static T Read<T>(string file) where T : Object
        {
            Object asset = typeof(T) == typeof(AudioClip) ? new AudioClip { length = WavLength(file) }
                : typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : new Sprite();
            asset.name = Path.GetFileNameWithoutExtension(file);
            return (T)asset;
        }

        // The length of the "data" chunk over the byte rate in the "fmt " chunk's header.
        static float WavLength(string file)
        {
            byte[] wav = File.ReadAllBytes(file);
            int chunk = 12;
            while (System.Text.Encoding.ASCII.GetString(wav, chunk, 4) != "data")
            {
                chunk += 8 + BitConverter.ToInt32(wav, chunk + 4);
            }
            return BitConverter.ToInt32(wav, chunk + 4) / (float)BitConverter.ToInt32(wav, 28);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Host.quit = true;
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // min inclusive, max exclusive.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Input
    {
        // The console has one key: a line read is a press of Return in the next frame.
        public static bool GetKeyDown(KeyCode key)
        {
            Host.keyAsked = true;
            return Host.returnDown && key == KeyCode.Return;
        }
    }

    public enum KeyCode
    {
        Space,
        Return,
        RightArrow,
        DownArrow,
        Mouse0,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
