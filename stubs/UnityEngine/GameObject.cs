// A stand-in for the Unity engine, which cannot run here: GameObjects and the Transform tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            foreach (var require in type.GetCustomAttributes<RequireComponent>(true))
                if (!components.Any(require.type.IsInstanceOfType))
                    AddComponent(require.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            if (transform != null && activeInHierarchy)
                component.Enable();
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            var was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
                Walk(this, value);
        }

        // Wakes and enables, or disables, every component of this active branch.
        private static void Walk(GameObject g, bool on)
        {
            foreach (var component in g.components.ToArray())
                if (on)
                    component.Enable();
                else
                    component.Disable();
            foreach (Transform child in g.transform)
                if (child.gameObject.activeSelf)
                    Walk(child.gameObject, on);
        }

        internal void DestroyTree()
        {
            if (activeInHierarchy)
                Walk(this, false);
            foreach (Transform child in transform)
                Destroy(child.gameObject);
            foreach (var component in components.ToArray())
                Destroy(component);
            transform.parent?.children.Remove(transform);
            Engine.Objects.Remove(this);
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return new T[0];
            return GetComponents<T>().Concat(transform.children
                .SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // Keeps the world position, as Unity does.
        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }
}
