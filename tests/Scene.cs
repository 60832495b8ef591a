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
        Place<AudioPlayer>("Audio Player", "AudioSettings", Settings);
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
    public static T Place<T>(string name, params object[] fields) where T : Component
    {
        var component = Add<T>(Inactive(name), fields);
        component.gameObject.SetActive(true);
        return component;
    }

    // An object waits inactive while its components' fields are set, as in a scene being loaded.
    public static GameObject Inactive(string name)
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    public static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
    {
        var component = gameObject.AddComponent<T>();
        for (var i = 0; i < fields.Length; i += 2)
            Engine.SetField(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    public static AudioSource[] Sources() => Object.FindObjectsOfType<AudioSource>(true);

    public static AudioSource SourceOf(AudioClipContext clip) => System.Array.Find(Sources(), s => s.clip == clip.Clip);

    public static float Volume(ChannelType type) => FadeMixerGroup.GetVolume(Settings.AudioMixer, type.ToString());
}
