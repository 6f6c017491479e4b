// A plain stand-in for the Unity engine, which these machines lack: objects, the frame loop, time,
// input and scenes, with only the members that the game's scripts and the start program call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal virtual bool destroyed => false;

        /// <summary>
        /// A destroyed object reads as null, as the engine's objects do.
        /// </summary>
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// A destroyed GameObject leaves the loop, the searches and its parent at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                GameObject.all.Remove(gameObject);
                gameObject.transform.parent = null;
            }
        }

        /// <summary>
        /// A delayed destroy happens at the end of the first frame whose scaled time reaches it.
        /// </summary>
        public static void Destroy(Object obj, float t) => Engine.destroying.Add((Time.time + t, obj));
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly string scene = SceneManager.loading;

        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal override bool destroyed => !all.Contains(this);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            this.transform = new Transform { gameObject = this };
            this.components.Add(this.transform);
            all.Add(this);
        }

        /// <summary>
        /// A child of an inactive parent is inactive.
        /// </summary>
        public bool activeInHierarchy => this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            this.activeSelf = value;
            this.Refresh();
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to the behaviours here and below whose active state changed.
        /// </summary>
        internal void Refresh()
        {
            var active = this.activeInHierarchy;
            foreach (var behaviour in this.components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Refresh(active);
            }
            foreach (Transform child in this.transform)
            {
                child.gameObject.Refresh();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            this.components.Add(component);
            this.Refresh();
            return component;
        }

        public T GetComponent<T>() => this.components.OfType<T>().FirstOrDefault();

        public static GameObject FindWithTag(string tag) => all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => this.gameObject.transform;
        internal override bool destroyed => this.gameObject.destroyed;

        public override string name
        {
            get => this.gameObject.name;
            set => this.gameObject.name = value;
        }

        public T GetComponent<T>() => this.gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool awake;
        internal bool enabledNow;
        internal bool started;

        internal void Refresh(bool active)
        {
            if (active == this.enabledNow)
            {
                return;
            }
            this.enabledNow = active;
            if (active && !this.awake)
            {
                this.awake = true;
                this.Send("Awake");
            }
            this.Send(active ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Messages are found by name, public or not, as the engine finds them.
        /// </summary>
        internal object Send(string message) =>
            this.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// A new parent keeps the world pose, as the engine's parent setter does.
        /// </summary>
        public Transform parent
        {
            get => this._parent;
            set
            {
                var position = this.position;
                var rotation = this.rotation;
                this._parent?.children.Remove(this);
                this._parent = value;
                value?.children.Add(this);
                this.position = position;
                this.rotation = rotation;
            }
        }

        public Vector3 position
        {
            get => this.parent == null ? this.localPosition : this.parent.position + this.parent.rotation * this.localPosition;
            set => this.localPosition = this.parent == null ? value : Quaternion.Inverse(this.parent.rotation) * (value - this.parent.position);
        }

        public Quaternion rotation
        {
            get => this.parent == null ? this.localRotation : this.parent.rotation * this.localRotation;
            set => this.localRotation = this.parent == null ? value : Quaternion.Inverse(this.parent.rotation) * value;
        }

        public Vector3 right => this.rotation * Vector3.right;

        /// <summary>
        /// Turns forward (+z) to the target, keeping up (+y) as near the world's up as it can.
        /// </summary>
        public void LookAt(Transform target)
        {
            var forward = N.Vector3.Normalize((target.position - this.position).n);
            var right = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, forward));
            var up = N.Vector3.Cross(forward, right);
            var basis = new N.Matrix4x4(right.X, right.Y, right.Z, 0, up.X, up.Y, up.Z, 0, forward.X, forward.Y, forward.Z, 0, 0, 0, 0, 1);
            this.rotation = new Quaternion(N.Quaternion.CreateFromRotationMatrix(basis));
        }

        public IEnumerator GetEnumerator() => this.children.ToList().GetEnumerator();
    }

    /// <summary>
    /// The engine's frame loop, which the start program drives.
    /// </summary>
    public static class Engine
    {
        private static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static readonly List<(float time, Object obj)> destroying = new List<(float time, Object obj)>();

        /// <summary>
        /// Advances time by the step times timeScale, calls Start where due and Update on the active
        /// behaviours, resumes the coroutines that yielded in an earlier frame, then destroys what is due.
        /// </summary>
        public static void RunFrame(float step)
        {
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            var resuming = coroutines.ToList();
            var behaviours = GameObject.all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var behaviour in behaviours.Where(b => b.enabledNow && !b.started))
            {
                behaviour.started = true;
                if (behaviour.Send("Start") is IEnumerator routine && routine.MoveNext())
                {
                    coroutines.Add(routine);
                }
            }
            foreach (var behaviour in behaviours.Where(b => b.enabledNow))
            {
                behaviour.Send("Update");
            }
            foreach (var routine in resuming.Where(r => !r.MoveNext()))
            {
                coroutines.Remove(routine);
            }
            foreach (var due in destroying.Where(d => d.time <= Time.time).ToList())
            {
                destroying.Remove(due);
                Object.Destroy(due.obj);
            }
            Input.EndFrame();
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        /// <summary>
        /// The start program presses or releases a button for the coming frame.
        /// </summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            down[button] = pressed && !held[button];
            up[button] = !pressed && held[button];
            held[button] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
    }

    public static class Application
    {
        public static bool isPlaying => true;
    }

    public class HeaderAttribute(string header) : Attribute;
    public class ContextMenuAttribute(string itemName) : Attribute;
    public class TextAreaAttribute(int minLines, int maxLines) : Attribute;
    public class RangeAttribute(float min, float max) : Attribute;
    public class HideInInspector : Attribute;
    public class ExecuteInEditMode : Attribute;
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    public struct Scene
    {
        public string name;

        public GameObject[] GetRootGameObjects()
        {
            var sceneName = this.name;
            return GameObject.all.Where(g => g.scene == sceneName && g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        internal static string loading;
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>
        /// No scene files exist: the start program registers the code that builds each scene.
        /// </summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static void LoadScene(string name, LoadSceneMode mode)
        {
            loading = name;
            builders[name]();
            loading = null;
        }

        public static Scene GetSceneByName(string name) => new Scene { name = name };
    }
}
