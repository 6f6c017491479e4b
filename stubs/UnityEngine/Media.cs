// A plain stand-in for the Unity engine, which these machines lack: cameras, physics, sound, rendering
// and UI as far as the game's scripts and the start program call them. Nothing is drawn; the
// speaker and Debug print one line each.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class RenderTexture : Object
    {
    }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
        public float aspect = (float)Screen.width / Screen.height;
        public RenderTexture targetTexture;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position) =>
            this.ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));

        /// <summary>
        /// A pinhole projection: viewport 0..1 spans the field of view from the camera's pose.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var tan = MathF.Tan(this.fieldOfView * Mathf.Deg2Rad / 2);
            var local = new Vector3((2 * position.x - 1) * tan * this.aspect, (2 * position.y - 1) * tan, 1);
            return new Ray(this.transform.position, this.transform.rotation * local);
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Vector2 textureCoord;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Hits the nearest box on an active object in the mask's layers; textureCoord is where on
        /// the box's face the ray landed, 0..1 on each axis.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            var boxes = GameObject.all.Where(g => g.activeInHierarchy && (layerMask >> g.layer & 1) != 0).Select(g => g.GetComponent<BoxCollider>());
            foreach (var box in boxes.Where(b => b != null))
            {
                var inverse = Quaternion.Inverse(box.transform.rotation);
                var origin = (inverse * (ray.origin - box.transform.position)).n - box.center.n;
                var direction = (inverse * ray.direction).n;
                var half = box.size.n / 2;
                var low = (-half - origin) / direction;
                var high = (half - origin) / direction;
                var near = N.Vector3.Min(low, high);
                var far = N.Vector3.Max(low, high);
                var enter = Math.Max(near.X, Math.Max(near.Y, near.Z));
                if (enter > Math.Min(far.X, Math.Min(far.Y, far.Z)) || enter < 0 || enter >= hitInfo.distance)
                {
                    continue;
                }
                var face = (origin + direction * enter + half) / box.size.n;
                hitInfo = new RaycastHit
                {
                    transform = box.transform,
                    distance = enter,
                    textureCoord = enter == near.X ? new Vector2(face.Z, face.Y) : enter == near.Y ? new Vector2(face.X, face.Z) : new Vector2(face.X, face.Y),
                };
            }
            return hitInfo.transform != null;
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default" };

        /// <summary>
        /// The project's layers are not configured anywhere, so a new name takes the next number.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }
            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;

        /// <summary>
        /// The stand-in's speaker: one line for each clip played.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("Speaker: " + clip.name + " (pitch " + this.pitch + ")");
    }

    public class Animator : Component
    {
        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => hash * 31 + c);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message, Object context) => Console.WriteLine("Warning: " + message);

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) =>
            Console.WriteLine("Debug ray from " + start + " along " + dir + " in " + color);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Button : Component
    {
        public bool interactable = true;
        public event Action onClick;

        /// <summary>
        /// A click by the start program's user; a button that is not interactable ignores it.
        /// </summary>
        public void Click()
        {
            if (this.interactable)
            {
                this.onClick?.Invoke();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        protected void OnEnable()
        {
            current = this;
        }

        /// <summary>
        /// The stand-in's UI has no screen rectangles, so the pointer is never over it.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
}
