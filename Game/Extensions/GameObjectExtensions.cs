/*
 * Unity helpers for creating child objects, finding components down the hierarchy, adding a
 * component only when it is missing, and setting layers. Both finders are lazy iterators and
 * search depth-first in child order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// SetParent keeps the world position, so the local pose is reset afterwards to sit exactly on
    /// the parent.
    /// </summary>
    public static GameObject Create(string name, Transform parent)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        return gameObject;
    }

    /// <summary>
    /// Each branch stops at its first object carrying the component, and objects below it are not
    /// searched. The root is checked only when includeRoot is true, while children are always
    /// checked.
    /// </summary>
    public static IEnumerable<TComponent> GetComponentsInChildrenByFirstInclude<TComponent>(this GameObject gameObject,
        bool includeRoot)
        where TComponent : Component
    {
        if (includeRoot && gameObject.TryGetComponent(out TComponent comp))
        {
            yield return comp;
            yield break;
        }

        foreach (Transform child in gameObject.transform)
        {
            foreach (var ret in child.gameObject.GetComponentsInChildrenByFirstInclude<TComponent>(true))
            {
                yield return ret;
            }
        }
    }

    /// <summary>
    /// Yields every matching component on this object. The search goes into children only if
    /// shouldGoDeeper returns true for each of them, which an object without any such component
    /// passes.
    /// </summary>
    public static IEnumerable<TComponent> GetComponentsInChildrens<TComponent>(this GameObject gameObject,
        System.Func<TComponent, bool> shouldGoDeeper)
        where TComponent : Component
    {
        bool goDeeper = true;
        foreach (var comp in gameObject.GetComponents<TComponent>())
        {
            yield return comp;
            goDeeper &= shouldGoDeeper(comp);
        }

        if (!goDeeper) yield break;

        foreach (Transform child in gameObject.transform)
        {
            foreach (var comp in child.gameObject.GetComponentsInChildrens<TComponent>(shouldGoDeeper))
            {
                yield return comp;
            }
        }
    }

    public static T GetOrAddComponent<T>(this Component go) where T : Component
    {
        var comp = go.GetComponent<T>();
        // Unity's bool conversion of Object also treats a destroyed component as missing.
        if (!comp)
        {
            comp = go.gameObject.AddComponent<T>();
        }

        return comp;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        var comp = go.GetComponent<T>();
        if (!comp)
        {
            comp = go.AddComponent<T>();
        }

        return comp;
    }

    /// <summary>
    /// Passing true includes inactive children.
    /// </summary>
    public static void SetLayerRecursively(this GameObject go, int layer)
    {
        foreach (var tr in go.GetComponentsInChildren<Transform>(true))
        {
            tr.gameObject.layer = layer;
        }
    }

    public static IEnumerable<T> FindObjectOfTypeScene<T>() where T: MonoBehaviour 
    {
        // Passing true includes inactive objects.
        return Object.FindObjectsOfType<T>(true);
    }
}
