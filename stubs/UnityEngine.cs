// Stand-in for Unity's UnityEngine: a plain replacement, not the engine, and nothing is drawn. A
// GameObject holds components; adding one to an active object, or activating the object, runs its
// Awake. MonoBehaviour.RunFrame is one frame: each live behaviour's Update and the methods that it
// asked to repeat. Destroy runs OnDestroy, and Instantiate spawns a copy whose Awake runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.SetActive(false);
            foreach (Component component in original.components)
            {
                // Components are copied field by field here, so reference fields stay shared with
                // the original, where Unity duplicates serialized data.
                Component clone = (Component)component.MemberwiseClone();
                clone.awake = false;
                copy.Attach(clone);
            }
            // The copy is always activated here, even from an inactive original. Unity gives the
            // copy the original's active state.
            copy.SetActive(true);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destruction is immediate here. Unity destroys at the end of the frame and also
            // removes the GameObject itself.
            if (obj is GameObject gameObject)
            {
                foreach (Component component in gameObject.components.ToList())
                {
                    Destroy(component);
                }
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                if (component.awake && component is MonoBehaviour behaviour)
                {
                    MonoBehaviour.frameCalls.RemoveAll(x => x.behaviour == behaviour);
                    behaviour.Call("OnDestroy");
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            foreach (Component component in components.ToList())
            {
                Wake(component);
            }
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Wake(component);
        }

        private void Wake(Component component)
        {
            if (activeSelf && !component.awake)
            {
                component.awake = true;
                (component as MonoBehaviour)?.Call("Awake");
                (component as MonoBehaviour)?.InvokeRepeating("Update", 0f, 0f);
            }
        }
    }

    public class Component : Object
    {
        internal bool awake;

        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<(MonoBehaviour behaviour, string method)> frameCalls = new List<(MonoBehaviour, string)>();

        public static void RunFrame()
        {
            foreach ((MonoBehaviour behaviour, string method) call in frameCalls.ToList())
            {
                if (frameCalls.Contains(call))
                {
                    call.behaviour.Call(call.method);
                }
            }
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // Time and repeatRate are ignored, and the call runs once per RunFrame. Unity waits
            // time seconds, then repeats every repeatRate seconds.
            frameCalls.Add((this, methodName));
        }

        internal void Call(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption();
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            return text;
        }
    }
}
