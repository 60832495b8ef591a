/// <summary>
/// One fade request: the volume to fade to, the delays before fading in and out, and how long each
/// transition takes.
/// </summary>
public struct FadeData
{
    public float FadeToValue;
    public float StartToFadeDelay;
    public float StartOutFadeDelay;
    public float InTransitionDuration;
    public float OutTransitionDuration;

    public FadeData(float fadeToValue, float startToFadeDelay, float startOutFadeDelay,
        float inTransitionDuration, float outTransitionDuration)
    {
        FadeToValue = fadeToValue;
        StartToFadeDelay = startToFadeDelay;
        StartOutFadeDelay = startOutFadeDelay;
        InTransitionDuration = inTransitionDuration;
        OutTransitionDuration = outTransitionDuration;
    }
}
