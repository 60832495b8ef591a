using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// Plays clips on pooled channels, one pool per channel type. A channel is taken while it plays and
/// freed again when it raises OnChannelRecovered. The pause state of each type is kept for channels
/// made later.
/// </summary>
public class AudioPlayer : SingletonMonoBehaviour<AudioPlayer>
{
    [SerializeField] private GameAudioSettings AudioSettings;

    private readonly Dictionary<ChannelType, List<AudioChannel>> Channels = new();
    private readonly Dictionary<ChannelType, List<AudioChannel>> FreeChannels = new();
    private readonly Dictionary<ChannelType, bool> PausedTypes = new();
    private AudioListener Listener;

    protected override void AwakeInternal()
    {
        Listener = GameObjectExtensions.Create("Audio Listener", transform).AddComponent<AudioListener>();
    }

    /// <summary>
    /// 2D at the origin, and not cancellable.
    /// </summary>
    public static void Play(AudioClipContext clipContext)
    {
        Instance.PlayOnChannel(clipContext, new AudioContext(), CancellationToken.None);
    }

    /// <summary>
    /// 2D; the playback ends when the source is cancelled.
    /// </summary>
    public static void Play(AudioClipContext clipContext, bool liveOnPause,
        CancellationTokenSource cancellationTokenSource)
    {
        Instance.PlayOnChannel(clipContext, new AudioContext(Vector2.zero, false, null, liveOnPause),
            cancellationTokenSource.Token);
    }

    public static void Play(AudioClipContext clipContext, AudioContext audioContext, bool liveOnPause)
    {
        audioContext.LiveOnPause = liveOnPause;
        Instance.PlayOnChannel(clipContext, audioContext, CancellationToken.None);
    }

    public static void ChannelPause(ChannelType type, bool isPause)
    {
        Instance.PausedTypes[type] = isPause;
        foreach (var channel in Instance.Channels.TryGetOrCreate(type))
            channel.Pause = isPause;
    }

    /// <summary>
    /// Sets the volume of the mixer parameter exposed under the type's name.
    /// </summary>
    public static void ChangeAttunement(ChannelType type, float volume)
    {
        FadeMixerGroup.SetVolume(Instance.AudioSettings.AudioMixer, volume, type.ToString());
    }

    /// <summary>
    /// Moves the one listener under the target, at its origin.
    /// </summary>
    public static void UpdateListener(Transform target)
    {
        var listener = Instance.Listener.transform;
        listener.SetParent(target);
        listener.localPosition = Vector3.zero;
    }

    private void PlayOnChannel(AudioClipContext clipContext, AudioContext audioContext, CancellationToken token)
    {
        var freeChannels = FreeChannels.TryGetOrCreate(clipContext.ChannelType);
        var channel = freeChannels.Count > 0 ? freeChannels[0] : CreateChannel(clipContext.ChannelType);
        freeChannels.Remove(channel);
        channel.Play(clipContext, audioContext, token);
    }

    private AudioChannel CreateChannel(ChannelType type)
    {
        var channel = GameObjectExtensions.Create(type + " Channel", transform).AddComponent<AudioChannel>()
            .Init(type, AudioSettings);
        channel.OnChannelRecovered += OnChannelRecovered;
        channel.Pause = PausedTypes.GetOrDefault(type, false);
        Channels.TryGetOrCreate(type).Add(channel);
        return channel;
    }

    private void OnChannelRecovered(AudioChannel channel, bool isDestroyed)
    {
        var freeChannels = FreeChannels.TryGetOrCreate(channel.ChannelType);
        freeChannels.Remove(channel);
        if (isDestroyed)
            Channels[channel.ChannelType].Remove(channel);
        else
            freeChannels.Add(channel);
    }
}
