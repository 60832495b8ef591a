/*
 * A generic per-type singleton base whose instance persists across scene loads. Instance lazily
 * finds an existing component or creates a host object, and Awake lets the first instance claim
 * the slot while destroying later duplicates.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private const string GameObjectAdditionalNamePart = " (Singleton)";
    protected static T InstanceCached;

    public static T Instance
    {
        get
        {
            if (InstanceCached == null)
            {
                InstanceCached = FindObjectOfType<T>();

                GameObject targetGameObject;
                if (InstanceCached == null)
                {
                    // The host is named after the type plus the suffix; for example, type Foo
                    // gives "Foo (Singleton)".
                    targetGameObject = new GameObject(typeof(T) + GameObjectAdditionalNamePart);
                    InstanceCached = targetGameObject.AddComponent<T>();
                }
                else
                {
                    targetGameObject = InstanceCached.gameObject;
                }

                DontDestroyOnLoad(targetGameObject);
            }

            return InstanceCached;
        }
    }

    public virtual void Awake()
    {
        if (!InstanceCached)
        {
            InstanceCached = this as T;
            DontDestroyOnLoad(InstanceCached.gameObject);
        }
        else if (InstanceCached != this)
        {
            Destroy(gameObject);
            return;
        }

        // Subclasses put their setup here so that destroyed duplicates never run it.
        AwakeInternal();
    }

    protected virtual void AwakeInternal()
    {

    }
}
