// Stands in for the Unity engine: the UnityEngine types that src/ and example/ call, and no more.
// It stores and computes plainly; it is no physics engine or renderer. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        /// <summary>
        /// Unity destroys components as well as game objects, and it carries out an immediate
        /// Destroy only after the current Update loop; this stub ignores anything that is not a
        /// game object and takes a game object out of the scene at once.
        /// </summary>
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        // Only game objects are destroyed: at once, or after t seconds of frames.
        public static void Destroy(Object obj, float t) { if (obj is GameObject gameObject) Engine.Destroy(gameObject, t); }
        /// <summary>
        /// Unity names the copy after the original with "(Clone)" appended; here the copy keeps the
        /// original's name, so copies are found and counted under that same name.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
        internal override Component Copy() { var copy = (MonoBehaviour)base.Copy(); copy.started = false; return copy; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        // A new object is in the scene at once, at the root.
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
        }
        internal Component Attach(Component component) { component.gameObject = this; components.Add(component); return component; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        public bool CompareTag(string tag) => this.tag == tag;
        // Calls the named method, private ones too, on each MonoBehaviour of the object.
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) Engine.Call(behaviour, methodName, value);
        }
    }

    // Positions are world positions: a child does not follow its parent.
    public class Transform : Component, IEnumerable
    {
        readonly List<Transform> children = new();
        Transform parentTransform;
        public Vector3 position;
        public Vector3 localScale = new(1, 1, 1);
        public Transform parent
        {
            get => parentTransform;
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new(1, 0);
        public static Vector2 left => new(-1, 0);
        public static Vector2 down => new(0, -1);
        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 right => new(1, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class AudioClip : Object { }
    public class Camera : Component { }
    public class SpriteRenderer : Component { public Sprite sprite; }

    public struct AnimatorStateInfo { public float length, normalizedTime; }

    // Keeps the parameters that it is given; its state is one clip of clipLength seconds, played
    // since the Animator was made.
    public class Animator : Component
    {
        public float clipLength = 1f;
        public readonly Dictionary<string, object> parameters = new();
        public readonly List<string> triggers = new();
        readonly float since = Time.time;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new() { length = clipLength, normalizedTime = (Time.time - since) / clipLength };
        internal override Component Copy() => new Animator { clipLength = clipLength };
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    // A box of its size around its transform's position.
    public class Collider2D : Component { public Vector2 size = new(1, 1); }

    public class Collision2D
    {
        public GameObject gameObject { get; }
        public Collision2D(GameObject gameObject) => this.gameObject = gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // The nearest box collider on a layer of the mask along the ray; one that holds the origin
        // is hit at once.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = default;
            float nearestAt = float.MaxValue;
            foreach (var collider in Engine.objects.Where(o => (layerMask & (1 << o.layer)) != 0).SelectMany(o => o.components.OfType<Collider2D>()))
            {
                float enter = 0, leave = distance;
                // A Unity BoxCollider2D is scaled by its transform; this box uses size alone and
                // ignores localScale.
                Vector2 centre = collider.transform.position;
                if (Slab(origin.x, direction.x, centre.x, collider.size.x / 2, ref enter, ref leave)
                    && Slab(origin.y, direction.y, centre.y, collider.size.y / 2, ref enter, ref leave) && enter < nearestAt)
                {
                    nearestAt = enter;
                    nearest.collider = collider;
                }
            }
            return nearest;
        }

        static bool Slab(float origin, float direction, float centre, float half, ref float enter, ref float leave)
        {
            if (direction == 0) return MathF.Abs(origin - centre) <= half;
            float a = (centre - half - origin) / direction, b = (centre + half - origin) / direction;
            enter = MathF.Max(enter, MathF.Min(a, b));
            leave = MathF.Min(leave, MathF.Max(a, b));
            return enter <= leave;
        }
    }

    [Flags]
    public enum RigidbodyConstraints2D { FreezePositionX = 1, FreezeRotation = 4 }

    // Keeps what it is given; each frame moves its object by its velocity, with no gravity and no
    // collisions.
    public class Rigidbody2D : Component
    {
        public float mass = 1f;
        public RigidbodyConstraints2D constraints;
        public Vector2 linearVelocity;
        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }
        // The default force mode: force over mass for one fixed step.
        public void AddForce(Vector2 force)
        {
            linearVelocity.x += force.x / mass * Time.fixedDeltaTime;
            linearVelocity.y += force.y / mass * Time.fixedDeltaTime;
        }
    }

    public enum KeyCode { C, E, F, Q, R, Space }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime;
        internal static float time;
        /// <summary>
        /// In Unity the fixed step defaults to 0.02 seconds and can be changed; here it is a
        /// constant.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static bool quitCalled { get; internal set; }
        public static void Quit() => quitCalled = true;
    }

    public class AudioSource : Component
    {
        public readonly List<(AudioClip clip, float volume)> played = new();
        /// <summary>
        /// Records the clip and its volume instead of playing any sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => played.Add((clip, volumeScale));
    }
}
