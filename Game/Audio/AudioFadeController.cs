/*
 * Lowers channel volumes while providers have requests open and restores them when the requests
 * end. Each channel type keeps its own provider-keyed set of FadeData requests, and the lowest
 * FadeToValue among them sets the volume. CurrentVolume tracks the level last applied for each
 * type, which is sent to AudioPlayer.ChangeAttunement. FadeRoutines holds at most one running fade
 * per type; a new fade stops the old one and starts from CurrentVolume.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioFadeController : SingletonMonoBehaviour<AudioFadeController>
{
    /// <summary>
    /// Each channel type has its own requests.
    /// </summary>
    private Dictionary<object, FadeData> MusicData;
    private Dictionary<object, FadeData> SoundData;
    private Dictionary<object, FadeData> GameplaySoundData;
    private Dictionary<object, FadeData> GameplayMusicData;
    private Dictionary<ChannelType, float> CurrentVolume;
    private Dictionary<ChannelType, Coroutine> FadeRoutines;
    protected override void AwakeInternal()
    {
        MusicData = new Dictionary<object, FadeData>();
        SoundData = new Dictionary<object, FadeData>();
        GameplaySoundData = new Dictionary<object, FadeData>();
        GameplayMusicData = new Dictionary<object, FadeData>();
        CurrentVolume = new Dictionary<ChannelType, float>
        {
            { ChannelType.Music, 1 },
            { ChannelType.Sounds, 1 },
            { ChannelType.GameplaySounds, 1 },
            { ChannelType.GameplayMusic, 1 }
        };
        FadeRoutines = new Dictionary<ChannelType, Coroutine>
        {
            { ChannelType.Music, null },
            { ChannelType.Sounds, null },
            { ChannelType.GameplaySounds, null },
            { ChannelType.GameplayMusic, null }
        };
    }

    private void OnDestroy()
    {
        if (FadeRoutines == null)
            return;
        
        foreach (var coroutine in FadeRoutines.Values)
            if(coroutine != null)
                StopCoroutine(coroutine);
    }

    public void AddData(object provider, FadeData instructionData, ChannelType type)
    {
        // Sets the target at once when there is no in-transition time or the delay is skipped;
        // otherwise fades from the current level after StartToFadeDelay.
        void launchFading(bool ignoreDelay)
        {
            if (Mathf.Approximately(0, instructionData.InTransitionDuration) || ignoreDelay)
            {
                CurrentVolume[type] = instructionData.FadeToValue;
                AudioPlayer.ChangeAttunement(type, instructionData.FadeToValue);
                return;
            }

            FadeRoutines[type] = LaunchTo(instructionData, type, CurrentVolume[type], ignoreDelay);
        }
        
        var data = GetDataByType(type);
        // A provider counts only once per type, so a repeated call keeps its first request.
        if(data.ContainsKey(provider))
            return;

        if (data.Count == 0)
        {
            var noWaiting = false;
            if (FadeRoutines[type] != null)
            {
                StopCoroutine(FadeRoutines[type]);
                FadeRoutines[type] = null;
                // A fade that was cut short, often the fade back to 1, means the new target is
                // applied at once with no delay.
                noWaiting = true;
            }
                
            // The first request lowers the volume, or replaces an interrupted fade back. Otherwise a
            // target above the current volume is stored but not applied.
            if(!Mathf.Approximately(CurrentVolume[type], instructionData.FadeToValue)
               && (CurrentVolume[type] > instructionData.FadeToValue || noWaiting))
                launchFading(noWaiting);

            data.Add(provider, instructionData);
            return;
        }

        // Later requests act only when they go below every open request; with 0.5 open, a new 0.2
        // lowers the volume and a new 0.7 only waits.
        var minValue = data.Values.Select(c => c.FadeToValue).Min();
        data.Add(provider, instructionData);

        if (minValue > instructionData.FadeToValue)
        {
            var noWaiting = false;
            if (FadeRoutines[type] != null)
            {
                StopCoroutine(FadeRoutines[type]);
                FadeRoutines[type] = null;
                noWaiting = true;
            }

            launchFading(noWaiting);
        }
    }
    
    public void RemoveData(object provider, ChannelType type)
    {
        var dataByType = GetDataByType(type);

        if(!dataByType.TryGetValue(provider, out var handledData))
            return;
        
        dataByType.Remove(provider);

        // The last request removed sends the volume back to 1, at once or with the removed
        // request's out delay and duration.
        if (dataByType.Count == 0)
        {
            if(FadeRoutines[type] != null)
                StopCoroutine(FadeRoutines[type]);

            if (Mathf.Approximately(0, handledData.OutTransitionDuration))
            {
                CurrentVolume[type] = 1;
                AudioPlayer.ChangeAttunement(type, 1f);
                FadeRoutines[type] = null;
            }
            else
            {
                FadeRoutines[type] = LaunchBackToUser(handledData, type);
            }

            return;
        }

        var minValue = dataByType.Values.Select(c => c.FadeToValue).Min();
        // The removed request was not the lowest, so the level it set still stands.
        if (minValue <= handledData.FadeToValue)
            return;

        var nextData = dataByType.Values.OrderBy(c => c.FadeToValue).First();
        if (FadeRoutines[type] != null)
            StopCoroutine(FadeRoutines[type]);
        
        if (Mathf.Approximately(0, handledData.OutTransitionDuration))
        {
            CurrentVolume[type] = nextData.FadeToValue;
            AudioPlayer.ChangeAttunement(type, nextData.FadeToValue);
            FadeRoutines[type] = null;
            return;
        }
        
        // With requests 0.2 and 0.5, removing 0.2 fades up to 0.5 with no start delay.
        FadeRoutines[type] = LaunchTo(nextData, type, CurrentVolume[type], true);
    }

    private Dictionary<object, FadeData> GetDataByType(ChannelType type)
    {
        return type switch
        {
            ChannelType.Music => MusicData,
            ChannelType.GameplaySounds => GameplaySoundData,
            ChannelType.GameplayMusic => GameplayMusicData,
            _ => SoundData,
        };
    }

    private IEnumerator FadeVolume(float from, float to, float time, float startDelay, ChannelType type)
    {
        yield return new WaitForSecondsRealtime(startDelay);
        // Uses unscaled frame time, so the fade keeps moving while the game is slowed or paused;
        // from 1 to 0.3 over 2 s gives 0.65 at 1 s.
        for (float currentTime = 0; currentTime < time; currentTime += Time.unscaledDeltaTime)
        {
            CurrentVolume[type] = Mathf.Lerp(from, to, currentTime / time);
            AudioPlayer.ChangeAttunement(type, CurrentVolume[type]);
            yield return null;
        }
        
        CurrentVolume[type] = to;
        AudioPlayer.ChangeAttunement(type, to);
        
        // Clearing the entry shows a later AddData that no fade is running.
        FadeRoutines[type] = null;
    }

    private Coroutine LaunchTo(FadeData data, ChannelType type, float from, bool ignoreDelay)
    {
        return StartCoroutine(FadeVolume(from, data.FadeToValue, data.InTransitionDuration,
            ignoreDelay?0: data.StartToFadeDelay, type));
    }
    private Coroutine LaunchBackToUser(FadeData data, ChannelType type)
    {
        return StartCoroutine(FadeVolume(CurrentVolume[type], 1, data.OutTransitionDuration,
            data.StartOutFadeDelay, type));
    }
}
