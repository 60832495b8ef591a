/*
 * Holds settings for one clip, stored as an asset and read by AudioChannel when the clip is
 * played.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioClipContext : ScriptableObject
{
    public ChannelType ChannelType;
    public AudioClip Clip;
    public float ClipVolume = 1;
    /// <summary>
    /// Read only for a clip that loops but is not InfinityLoop; that clip stops after this many
    /// real seconds.
    /// </summary>
    public float Duration = 0.1f;
    public bool IgnorePause;
    public bool Looping;
    public Vector3 OrthoDirection;
    public bool IsCustom3DCurve;
    /// <summary>
    /// Volume 1 at distance 0, 0.3 at 15 and 0 at 30.
    /// </summary>
    public AnimationCurve Custom3DCurve = new()
    {
        keys = new[]
        {
            new Keyframe(0, 1),
            new Keyframe(15, 0.3f),
            new Keyframe(30, 0),
        }
    };
    
    public float Spread = 0;
    public bool InfinityLoop = false;
}
