using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The stand-in's scene and clock are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a scene as the example does: the assets, an AudioPlayer with its settings, and objects
/// whose serialized fields are set before they wake.
/// </summary>
static class Scene
{
    public static GameAudioSettings Settings;

    public static void New()
    {
        Engine.Reset();
        Settings = ScriptableObject.CreateInstance<GameAudioSettings>();
        Settings.AudioMixer = new AudioMixer();
        Settings.SoundMixerGroup = new AudioMixerGroup { name = "Sounds" };
        Settings.MusicMixerGroup = new AudioMixerGroup { name = "Music" };
        Settings.GameplaySoundMixerGroup = new AudioMixerGroup { name = "GameplaySounds" };
        Settings.GameplayMusicMixerGroup = new AudioMixerGroup { name = "GameplayMusic" };
        Add<AudioPlayer>("Audio Player", "AudioSettings", Settings);
    }

    public static AudioClipContext Clip(ChannelType type, float seconds = 1)
    {
        var clip = ScriptableObject.CreateInstance<AudioClipContext>();
        clip.ChannelType = type;
        clip.Clip = AudioClip.Create(type + " clip", (int)(seconds * 44100), 1, 44100, false);
        return clip;
    }

    /// <summary>
    /// A new active object with the component, its fields given as name and value pairs.
    /// </summary>
    public static T Add<T>(string name, params object[] fields) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        var component = gameObject.AddComponent<T>();
        for (var i = 0; i < fields.Length; i += 2)
            Engine.SetField(component, (string)fields[i], fields[i + 1]);
        gameObject.SetActive(true);
        return component;
    }

    public static AudioSource[] Sources() => Object.FindObjectsOfType<AudioSource>(true);

    public static float Volume(ChannelType type) => FadeMixerGroup.GetVolume(Settings.AudioMixer, type.ToString());
}
