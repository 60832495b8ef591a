/*
 * Plays an audio clip on Unity lifecycle events: on start, on enable, or as a 3D sound at the
 * object's position on disable; enable-time playback can be tied to a cancellation source that
 * OnDisable cancels.
 */
using System.Threading;
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    [SerializeField]
    private AudioClipContext AudioContext;

    [SerializeField]
    private bool PlayOnStart;
    [SerializeField]
    private bool PlayOnEnable;
    [SerializeField]
    private bool PlayOnDisable3D;
    [SerializeField]
    private bool StopOnDisable;

    private CancellationTokenSource CancellationTokenSource;

    private void Start()
    {
        if (PlayOnStart)
            AudioPlayer.Play(AudioContext);
    }

    private void OnEnable()
    {
        if (PlayOnEnable)
        {
            if (StopOnDisable)
            {
                // A new source on each enable, because OnDisable disposed the previous one.
                CancellationTokenSource = new CancellationTokenSource();
                AudioPlayer.Play(AudioContext, true, CancellationTokenSource);
            }
            else
            {
                AudioPlayer.Play(AudioContext);
            }
        }
    }

    private void OnDisable()
    {
        if (PlayOnDisable3D)
        {
            // The position is read at the moment of disabling.
            AudioPlayer.Play(AudioContext, new AudioContext() { Position = transform.position, Is3D = true }, AudioContext.Looping);
        }
        if (StopOnDisable)
        {
            // This is null if enable-time playback never created a source, so the null-conditional
            // calls skip it.
            CancellationTokenSource?.Cancel();
            CancellationTokenSource?.Dispose();
        }
    }
}
