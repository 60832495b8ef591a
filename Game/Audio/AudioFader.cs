/*
 * Lowers volume on the listed channel types while this object is enabled, using itself as the
 * provider in AudioFadeController.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioFader : MonoBehaviour
{
    [SerializeField] private float FadeToValue;
    [SerializeField] private float DelayFromStartFade;
    [SerializeField] private float ReturnVolumeDelay = 0.8f;
    [SerializeField] private float FadeDuration = 2f;
    [SerializeField] private List<ChannelType> ChannelTypesToFade;

    private FadeData FadeData;

    private void Awake()
    {
        // FadeDuration is passed twice, once for each transition duration.
        FadeData = new FadeData(FadeToValue, DelayFromStartFade,ReturnVolumeDelay, FadeDuration, FadeDuration);
    }

    private void OnEnable()
    {
        for (int i = 0; i < ChannelTypesToFade.Count; i++)
        {
            var type = ChannelTypesToFade[i];
            AudioFadeController.Instance.AddData(this, FadeData, type);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < ChannelTypesToFade.Count; i++)
        {
            var type = ChannelTypesToFade[i];
            // AddData ignores a provider that is already registered, so RemoveData always finds an
            // entry here and runs its fade back.
            AudioFadeController.Instance.AddData(this, FadeData, type);
            AudioFadeController.Instance.RemoveData(this, type);
        }
    }
}
