/*
 * Per-call placement and pause behaviour for a sound, passed to AudioChannel.Play.
 */
using UnityEngine;

public struct AudioContext
{
    public Transform Transform;
    public Vector3 Position;
    public bool Is3D;
    public bool LiveOnPause;
    
    public AudioContext(Vector2 position, bool is3D, Transform transform = null, bool liveOnPause = false)
    {
        Transform = transform;
        // The 2D position converts to a Vector3 with z set to 0.
        Position = position;
        Is3D = is3D;
        LiveOnPause = liveOnPause;
    }
}
