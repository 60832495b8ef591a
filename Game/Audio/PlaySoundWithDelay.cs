/*
 * Waits the configured seconds in real time, ignoring time scale, then plays the clip once.
 */
using System.Collections;
using UnityEngine;

public class PlaySoundWithDelay : MonoBehaviour
{
    [SerializeField] private float Delay;
    [SerializeField] private AudioClipContext AudioContext;

    private IEnumerator Start()
    {
        yield return new WaitForSecondsRealtime(Delay);
        AudioPlayer.Play(AudioContext);
    }
}
