using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Reads and fades a mixer's exposed volume parameter, which the mixer keeps in decibels.
/// </summary>
public static class FadeMixerGroup
{
    private const float FadeDuration = 1f;
    // -80 dB, the quietest a mixer group goes.
    private const float MinVolume = 0.0001f;

    public static float GetVolume(AudioMixer audioMixer, string exposedParam)
    {
        // An unset parameter reads as 0 dB, full volume.
        audioMixer.GetFloat(exposedParam, out var decibels);
        return Mathf.Pow(10, decibels / 20);
    }

    public static void SetVolume(AudioMixer audioMixer, float volume, string exposedParam)
    {
        audioMixer.SetFloat(exposedParam, Mathf.Log10(Mathf.Max(volume, MinVolume)) * 20);
    }

    /// <summary>
    /// Uses unscaled time so that the fade still runs while the game is paused.
    /// </summary>
    public static IEnumerator StartFade(AudioMixer audioMixer, float targetVolume, string exposedParam)
    {
        var startVolume = GetVolume(audioMixer, exposedParam);
        for (float currentTime = 0; currentTime < FadeDuration; currentTime += Time.unscaledDeltaTime)
        {
            SetVolume(audioMixer, Mathf.Lerp(startVolume, targetVolume, currentTime / FadeDuration), exposedParam);
            yield return null;
        }

        SetVolume(audioMixer, targetVolume, exposedParam);
    }
}
