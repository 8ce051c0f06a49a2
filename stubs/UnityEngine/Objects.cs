// Stand-in for the Unity engine: scene objects, components, the frame loop (Engine) and coroutines.
// Not Unity's code; only the members that the scripts, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Components are copied with MemberwiseClone, so a cloned script's fields still point at
        /// the original's objects. Unity instead remaps references inside the copied hierarchy to
        /// the new copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var made = new List<MonoBehaviour>();
            var copy = Copy(original, made);
            foreach (var behaviour in made)
            {
                Engine.Call(behaviour, "Awake");
            }
            return copy;
        }

        static GameObject Copy(GameObject original, List<MonoBehaviour> made)
        {
            var copy = new GameObject(original.name);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            copy.transform.localScale = original.transform.localScale;
            foreach (var component in original.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.started = false;
                    made.Add(behaviour);
                }
            }
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, made).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // 帧末才生效
        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted here: passing a component throws InvalidCastException,
            // unlike Unity, which removes that component. A destroyed object is only detached from
            // the scene, so it still compares unequal to null, unlike Unity.
            Engine.doomed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Call(behaviour, "Awake");
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        // 路径如 "Canvas/Menu/Sound/Slider"
        public static GameObject Find(string path)
        {
            var parts = path.Split('/', 2);
            foreach (var root in Engine.roots)
            {
                if (root.name == parts[0])
                {
                    return parts.Length == 1 ? root : root.transform.Find(parts[1])?.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // The host's side of the stand-in: the example runs the frames.
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly List<(IEnumerator routine, float wake)> coroutines = new List<(IEnumerator, float)>();

        // 一帧：Start（首帧前）、FixedUpdate、Update、协程，最后销毁
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            var behaviours = new List<MonoBehaviour>();
            foreach (var root in roots.ToArray())
            {
                Collect(root.transform, behaviours);
            }
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                // FixedUpdate runs exactly once per frame here, while Unity runs it on its own
                // fixed step, zero or more times per frame.
                Call(behaviour, "FixedUpdate");
            }
            foreach (var behaviour in behaviours)
            {
                Call(behaviour, "Update");
            }
            var due = coroutines.FindAll(c => c.wake <= Time.time + 0.0001f);
            coroutines.RemoveAll(c => c.wake <= Time.time + 0.0001f);
            foreach (var coroutine in due)
            {
                Step(coroutine.routine);
            }
            foreach (var gameObject in doomed)
            {
                gameObject.transform.SetParent(null, false);
                roots.Remove(gameObject);
            }
            doomed.Clear();
        }

        // 清空场景，如同重新启动
        public static void Clear()
        {
            roots.Clear();
            doomed.Clear();
            coroutines.Clear();
            Time.time = 0;
            Camera.main = null;
            Input.touches = new Touch[0];
            PlayerPrefs.keys = null;
        }

        internal static void Step(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime;
                coroutines.Add((routine, Time.time + wait));
            }
        }

        static void Collect(Transform transform, List<MonoBehaviour> behaviours)
        {
            foreach (var component in transform.gameObject.components)
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviours.Add(behaviour);
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                Collect(child, behaviours);
            }
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var found = behaviour.GetType().GetMethod(method, flags, Type.EmptyTypes);
            try
            {
                found?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
            }
        }
    }
}
