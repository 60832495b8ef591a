// A stand-in for the Unity engine, which cannot run here: objects, components and their messages.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object o)
        {
            if (!o)
                return;
            if (o is GameObject g)
                g.DestroyTree();
            else if (o is Component c)
                c.DestroyComponent();
            o.destroyed = true;
        }

        // No scene is ever unloaded here.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>(false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Engine.Objects.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T));
    }

    public class Component : Object
    {
        internal bool awake, enabledNow, startQueued;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Awake once, OnEnable, and Start queued for the next frame.
        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Send("Awake");
                if (!this)
                    return;
            }
            enabledNow = true;
            Send("OnEnable");
            if (!startQueued && this is MonoBehaviour)
                Engine.PendingStarts.Add(this);
            startQueued = true;
        }

        internal void Disable()
        {
            if (!enabledNow)
                return;
            enabledNow = false;
            Send("OnDisable");
            Engine.Coroutines.RemoveAll(c => c.owner == this);
        }

        internal void DestroyComponent()
        {
            Disable();
            if (awake)
                Send("OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
        }

        // Messages are found by name, private or public, in the class or its bases.
        internal object Send(string message)
        {
            if (!(this is MonoBehaviour))
                return null;
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    return method.Invoke(this, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Engine.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.Coroutines.Remove(routine);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) => this.type = type;
    }
}
