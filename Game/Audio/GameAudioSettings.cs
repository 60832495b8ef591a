using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Asset holding the mixer and the group that each channel type plays through.
/// </summary>
public class GameAudioSettings : ScriptableObject
{
    public AudioMixer AudioMixer;
    public AudioMixerGroup SoundMixerGroup;
    public AudioMixerGroup MusicMixerGroup;
    public AudioMixerGroup GameplaySoundMixerGroup;
    public AudioMixerGroup GameplayMusicMixerGroup;
    public float FadeDuration = 1f;
}
