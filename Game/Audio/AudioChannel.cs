/*
 * Plays one clip at a time on the AudioSource attached to the same object and reports when that
 * source is free again. Init must run first: it routes the source to the mixer group for its
 * channel type and saves the default 3D range and rolloff. Play applies per-clip settings from an
 * AudioClipContext and per-call settings from an AudioContext, then starts a Lifetime coroutine
 * that decides when to Stop. Stop and OnDestroy both raise OnChannelRecovered, with false from
 * Stop and true from OnDestroy.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioChannel : MonoBehaviour
{
    [SerializeField] private ChannelType InternalChannelType;
    
    private GameAudioSettings AudioSettings;
    private AudioSource InternalAudioSource;
    /// <summary>
    /// Set from Time.timeSinceLevelLoad when a clip starts.
    /// </summary>
    private float InternalClipStartPlayTime;
    private float InternalClipStartPlayFrame;
    private bool IsPaused;
    private bool IsIgnoredPause;
    private bool liveOnPause;
    /// <summary>
    /// Set by Play and cleared by Stop, so a second Stop call does nothing and raises no event.
    /// </summary>
    private bool isPlaying;
    private AnimationCurve rolloffInitialValue;
    private float maxDistanceInitialValue;
    private Coroutine LifetimeCoroutine;

    public ChannelType ChannelType
    {
        get => InternalChannelType;
        set => InternalChannelType = value;
    }
    
    public AudioSource AudioSource
    {
        get => InternalAudioSource;
        set => InternalAudioSource = value;
    }
    
    public float ClipStartPlayTime
    {
        get => InternalClipStartPlayTime;
        set => InternalClipStartPlayTime = value;
    }
    
    public float ClipStartPlayFrame
    {
        get => InternalClipStartPlayFrame;
        set => InternalClipStartPlayFrame = value;
    }
    
    public bool IsPlaying => InternalAudioSource.isPlaying;

    public int Priority
    {
        set => InternalAudioSource.priority = value;
        // Returns 255 when the source is missing or destroyed.
        get => !InternalAudioSource ? 255 : InternalAudioSource.priority;
    }

    /// <summary>
    /// Called, when pausable audio source (all, like music, sfx, etc) want to change pause state 
    /// </summary>
    public bool Pause
    {
        // IsPaused is recorded even when the channel ignores pause, so a later Play can apply the
        // current pause state.
        set
        {
            if (!IsIgnoredPause && InternalAudioSource)
            {
                if (value)
                    InternalAudioSource.Pause();
                else
                    InternalAudioSource.UnPause();
            }

            IsPaused = value;
        }
        get => IsPaused;
    }
    
    public void ForcedSetPause(bool isPause)
    {
        // Clears the ignore flag only for this one call, so the pause reaches the source, then
        // restores the flag.
        var oldIgnoredPause = IsIgnoredPause;
        IsIgnoredPause = false;
        Pause = isPause;
        IsIgnoredPause = oldIgnoredPause;
    }

    public AudioChannel Init(ChannelType channelType, GameAudioSettings audioSettings)
    {
        AudioSettings = audioSettings;
        InternalChannelType = channelType;
        InternalAudioSource = gameObject.GetComponent<AudioSource>();
        
        // These saved values let a default 3D clip undo a custom curve left on the source by an
        // earlier clip.
        maxDistanceInitialValue = InternalAudioSource.maxDistance;
        rolloffInitialValue = InternalAudioSource.GetCustomCurve(AudioSourceCurveType.CustomRolloff);
        
        InternalAudioSource.outputAudioMixerGroup = channelType switch
        {
            ChannelType.Sounds => AudioSettings.SoundMixerGroup,
            ChannelType.Music => AudioSettings.MusicMixerGroup,
            ChannelType.GameplaySounds => AudioSettings.GameplaySoundMixerGroup,
            ChannelType.GameplayMusic => AudioSettings.GameplayMusicMixerGroup,
            _ => AudioSettings.SoundMixerGroup,
        };

        return this;
    }
    
    private void OnDestroy()
    {
        OnChannelRecovered?.Invoke(this, true);
    }
    
    public void Play(AudioClipContext clipContext, AudioContext audioContext, CancellationToken token) 
    {
        // Stops any clip still running, which also raises OnChannelRecovered for it before the new
        // clip takes the channel.
        Stop();
        isPlaying = true;
        InternalAudioSource.clip = clipContext.Clip;
        InternalAudioSource.spread = clipContext.Spread;

        if (audioContext.Is3D)
        {
            if (clipContext.IsCustom3DCurve)
            {
                // The last key's time becomes the audible range; the default curve ends at 30, so
                // maxDistance becomes 30.
                InternalAudioSource.maxDistance = clipContext.Custom3DCurve.keys.Last().time;
                InternalAudioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, clipContext.Custom3DCurve);
            }
            else
            {
                InternalAudioSource.maxDistance = maxDistanceInitialValue;
                InternalAudioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, rolloffInitialValue);
            }
        }
        
        SetContext(clipContext, audioContext);
        InternalClipStartPlayTime = Time.timeSinceLevelLoad;
        InternalClipStartPlayFrame = Time.frameCount;
        InternalAudioSource.Play();
        
        // A channel paused before Play starts the new clip paused, unless this clip ignores pause.
        if (IsPaused && !IsIgnoredPause)
            InternalAudioSource.Pause();

        LifetimeCoroutine = StartCoroutine(Lifetime(clipContext, token));
    }

    private IEnumerator Lifetime(AudioClipContext clipContext, CancellationToken cancellationToken)
    {
        // Checks run about every 1/60 second of real time, so they keep running while the game's
        // time scale is changed.
        var awaiter = new WaitForSecondsRealtime(1f / 60f);
        if(!clipContext.InfinityLoop)
        {
            // A looping clip with a finite life stops after Duration in real time.
            if (clipContext.Looping)
            {
                var start = Time.realtimeSinceStartup;
                while (Time.realtimeSinceStartup - start < clipContext.Duration)
                {
                    // Stop also stops this coroutine, so cancellation ends the loop at once.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Stop();
                    }
                    yield return awaiter;
                }
                Stop();
                yield break;
            }
            
            // A paused AudioSource reports isPlaying as false, so the second condition keeps a
            // LiveOnPause clip alive while it is paused.
            while (InternalAudioSource.isPlaying && !cancellationToken.IsCancellationRequested 
                   || liveOnPause && IsPaused)
                yield return awaiter;
            
            Stop();
            yield break;
        }
        
        // An InfinityLoop clip ends only when the token is cancelled.
        while (!cancellationToken.IsCancellationRequested)
            yield return awaiter;
        
        Stop();
    }
    
    public void Stop()
    {
        if (!isPlaying)
            return;
        
        isPlaying = false;
        
        if (LifetimeCoroutine != null)
        {
            StopCoroutine(LifetimeCoroutine);
            LifetimeCoroutine = null;
        }
        
        InternalAudioSource.Stop();
        InternalAudioSource.clip = null;
        OnChannelRecovered?.Invoke(this, false);
    }
    
    public event Action<AudioChannel, bool> OnChannelRecovered;
    private void SetContext(AudioClipContext clipContext, AudioContext audioContext)
    {
        InternalAudioSource.volume = clipContext.ClipVolume;
        // Position is applied to this object, so the source plays from there.
        transform.position = audioContext.Position;
        // Fully 3D or fully 2D, with no blend in between.
        InternalAudioSource.spatialBlend = audioContext.Is3D ? 1.0f : 0.0f;
        InternalAudioSource.loop = clipContext.Looping;
        IsIgnoredPause = clipContext.IgnorePause;
        liveOnPause = audioContext.LiveOnPause;
    }
    
    private async void ChangeMusicClip(AudioClipContext clipContext, AudioContext audioContext)
    {
        // Saves the current Music group volume, fades the group to 0, waits FadeDuration (0.5
        // becomes 500 ms), plays the new clip and fades back to the saved volume.
        var volume = FadeMixerGroup.GetVolume(AudioSettings.AudioMixer, ChannelType.Music.ToString());
        StartCoroutine(FadeMixerGroup.StartFade(AudioSettings.AudioMixer,0f, ChannelType.Music.ToString()));
        await Task.Delay((int)(AudioSettings.FadeDuration * 1000));
        Play(clipContext, audioContext, CancellationToken.None);
        StartCoroutine(FadeMixerGroup.StartFade(AudioSettings.AudioMixer, volume, ChannelType.Music.ToString()));
    }
}
