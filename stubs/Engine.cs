// Stands in for the Unity engine's scene and frame loop: the objects in the scene, and what the
// engine does each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        static readonly List<(IEnumerator routine, float at)> waiting = new();
        static readonly List<(GameObject gameObject, float at)> dueDestroys = new();

        public static IReadOnlyList<GameObject> Objects => objects;

        // A new scene: no objects, no time, no scene asked for and no quit.
        public static void Clear()
        {
            objects.Clear();
            waiting.Clear();
            dueDestroys.Clear();
            Time.time = 0;
            SceneManager.requested = null;
            Application.quitCalled = false;
        }

        // One frame: Start on behaviours not yet started, the bodies moved, the contacts, Update,
        // the coroutines whose wait has passed, and the due Destroys.
        public static void Frame(float deltaTime, IEnumerable<KeyCode> keysDown, Action contacts)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.down = new HashSet<KeyCode>(keysDown);
            foreach (var behaviour in Behaviours().Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var body in objects.SelectMany(o => o.components.OfType<Rigidbody2D>()))
            {
                var position = body.transform.position;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) == 0) position.x += body.linearVelocity.x * deltaTime;
                position.y += body.linearVelocity.y * deltaTime;
                body.transform.position = position;
            }
            contacts?.Invoke();
            foreach (var behaviour in Behaviours().Where(b => b.started).ToList())
            {
                if (objects.Contains(behaviour.gameObject)) Call(behaviour, "Update");
            }
            foreach (var wait in waiting.Where(w => w.at <= Time.time).ToList())
            {
                waiting.Remove(wait);
                Resume(wait.routine);
            }
            foreach (var due in dueDestroys.Where(d => d.at <= Time.time).ToList())
            {
                dueDestroys.Remove(due);
                Destroy(due.gameObject, 0);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>());

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext()) waiting.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        // Out of the scene and its parent, with its children, at once or after t seconds.
        internal static void Destroy(GameObject gameObject, float t)
        {
            if (t > 0)
            {
                dueDestroys.Add((gameObject, Time.time + t));
                return;
            }
            gameObject.transform.parent = null;
            Remove(gameObject);
        }

        static void Remove(GameObject gameObject)
        {
            objects.Remove(gameObject);
            foreach (Transform child in gameObject.transform) Remove(child.gameObject);
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.transform.position = original.transform.position;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.parent = parent;
            foreach (var component in original.components.Where(c => c is not Transform)) copy.Attach(component.Copy());
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform);
            return copy;
        }

        // As the engine does, an exception in a script is logged and the frame goes on.
        internal static void Call(MonoBehaviour behaviour, string method, params object[] arguments)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
