using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class AudioTests
{
    public AudioTests() => Scene.New();

    [Fact]
    public void PlaySoundOnStartPlaysItsClipOnAChannelThatIsFreedWhenTheClipEnds()
    {
        var clip = Scene.Clip(ChannelType.Sounds, 0.5f);
        clip.ClipVolume = 0.7f;
        clip.Spread = 30;
        Scene.Place<PlaySound>("Button", "AudioContext", clip, "PlayOnStart", true);
        // PlayOnStart waits for the first frame, so no source exists before the tick.
        Assert.Empty(Scene.Sources());

        Engine.Tick();
        var source = Assert.Single(Scene.Sources());
        Assert.True(source.isPlaying);
        Assert.Same(clip.Clip, source.clip);
        Assert.Same(Scene.Settings.SoundMixerGroup, source.outputAudioMixerGroup);
        // A spatialBlend of 0 means the clip plays in 2D.
        Assert.Equal((0.7f, 30f, false, 0f), (source.volume, source.spread, source.loop, source.spatialBlend));

        // 0.6 s runs past the 0.5 s clip.
        Engine.Run(0.6f);
        Assert.False(source.isPlaying);
        Assert.Null(source.clip);
        AudioPlayer.Play(Scene.Clip(ChannelType.Sounds));
        // The freed source is reused rather than a second one made.
        Assert.Same(source, Assert.Single(Scene.Sources()));
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void PlaySoundStopsWhatItsEnableStartedAndPlaysIn3DWhereItWasDisabled()
    {
        var hum = Scene.Clip(ChannelType.GameplaySounds);
        // Both flags are set so the 1 s clip still plays after the 3 s run below.
        hum.InfinityLoop = hum.Looping = true;
        var explosion = Scene.Clip(ChannelType.GameplaySounds);
        var tank = Scene.Inactive("Tank");
        Scene.Add<PlaySound>(tank, "AudioContext", hum, "PlayOnEnable", true, "StopOnDisable", true);
        Scene.Add<PlaySound>(tank, "AudioContext", explosion, "PlayOnDisable3D", true);
        // The position is set before activation; the disable sound is expected at this point.
        tank.transform.position = new Vector3(5, 2, 0);

        tank.SetActive(true);
        Engine.Run(3);
        Assert.True(Scene.SourceOf(hum).isPlaying);

        tank.SetActive(false);
        Engine.Tick();
        // The stopped source no longer holds the clip, so SourceOf finds nothing.
        Assert.Null(Scene.SourceOf(hum));
        var source = Scene.SourceOf(explosion);
        Assert.True(source.isPlaying);
        Assert.Equal(1f, source.spatialBlend);
        Assert.Equal(new Vector3(5, 2, 0), source.transform.position);
    }

    [Fact]
    public void PlaySoundWithDelayPlaysAfterItsDelayInRealTime()
    {
        var click = Scene.Clip(ChannelType.Sounds);
        Scene.Place<PlaySoundWithDelay>("Later", "AudioContext", click, "Delay", 0.5f);
        // 0.45 s is short of the 0.5 s delay; 0.45 + 0.1 = 0.55 s passes it.
        Engine.Run(0.45f);
        Assert.Null(Scene.SourceOf(click));
        Engine.Run(0.1f);
        Assert.True(Scene.SourceOf(click).isPlaying);
    }

    [Fact]
    public void ALoopingClipEndsAfterItsDurationAndAnInfiniteOneWhenCancelled()
    {
        var siren = Scene.Clip(ChannelType.Sounds, 0.2f);
        siren.Looping = true;
        siren.Duration = 1;
        var music = Scene.Clip(ChannelType.Music, 0.2f);
        music.InfinityLoop = music.Looping = true;
        var cancellation = new CancellationTokenSource();
        Time.timeScale = 0; // the duration is real time, so a stopped game clock does not hold it
        AudioPlayer.Play(siren);
        AudioPlayer.Play(music, false, cancellation);

        // The 0.2 s siren loops until its 1 s duration: still playing at 0.9 s, gone at 1.1 s.
        Engine.Run(0.9f);
        Assert.True(Scene.SourceOf(siren).loop);
        Assert.True(Scene.SourceOf(siren).isPlaying);
        Engine.Run(0.2f);
        Assert.Null(Scene.SourceOf(siren));
        Assert.True(Scene.SourceOf(music).isPlaying);

        cancellation.Cancel();
        Engine.Tick();
        Assert.Null(Scene.SourceOf(music));
    }

    [Fact]
    public void ACustom3DCurveSetsTheMaxDistanceUntilTheNextClip()
    {
        var explosion = Scene.Clip(ChannelType.GameplaySounds);
        explosion.IsCustom3DCurve = true;
        var step = Scene.Clip(ChannelType.GameplaySounds);
        var at = new AudioContext(new Vector2(1, 2), true);

        AudioPlayer.Play(explosion, at, false);
        var source = Scene.SourceOf(explosion);
        // A custom-curve clip expects 30; the plain clip after it on the same source expects 500
        // and another curve, so these settings must not carry over.
        Assert.Equal(30, source.maxDistance);
        Assert.Same(explosion.Custom3DCurve, source.GetCustomCurve(AudioSourceCurveType.CustomRolloff));

        // The 1 s explosion ends here, which frees its source for the next clip.
        Engine.Run(1.1f);
        AudioPlayer.Play(step, at, false);
        Assert.Same(source, Scene.SourceOf(step));
        Assert.Equal(500, source.maxDistance);
        Assert.NotSame(explosion.Custom3DCurve, source.GetCustomCurve(AudioSourceCurveType.CustomRolloff));
    }

    [Fact]
    public void ThePauseProviderPausesAndResumesOnlyItsChannelTypes()
    {
        var provider = Scene.Place<TimePausedAudioProvider>("Pause Menu", "PausedChannels", new[] { ChannelType.GameplayMusic });
        var battle = Scene.Clip(ChannelType.GameplayMusic);
        var menu = Scene.Clip(ChannelType.Music);
        battle.InfinityLoop = battle.Looping = menu.InfinityLoop = menu.Looping = true;
        AudioPlayer.Play(battle, false, new CancellationTokenSource());
        AudioPlayer.Play(menu, false, new CancellationTokenSource());

        provider.ChangePauseState(true);
        Engine.Run(1);
        Assert.False(Scene.SourceOf(battle).isPlaying);
        Assert.True(Scene.SourceOf(menu).isPlaying);
        provider.ChangePauseState(false);
        // Resuming takes effect at once, without a frame.
        Assert.True(Scene.SourceOf(battle).isPlaying);
    }

    [Fact]
    public void APausedOneShotIsDroppedUnlessItLivesOnPause()
    {
        var dropped = Scene.Clip(ChannelType.GameplaySounds, 0.5f);
        var kept = Scene.Clip(ChannelType.GameplaySounds, 0.5f);
        AudioPlayer.Play(dropped);
        AudioPlayer.Play(kept, true, new CancellationTokenSource());
        // Played 0.2 s, paused 1 s, then 0.2 s more is 0.4 s, short of the 0.5 s clip; the last
        // 0.2 s ends it, so paused time does not count.
        Engine.Run(0.2f);

        AudioPlayer.ChannelPause(ChannelType.GameplaySounds, true);
        Engine.Run(1);
        Assert.Null(Scene.SourceOf(dropped));
        var source = Scene.SourceOf(kept);
        Assert.False(source.isPlaying);

        AudioPlayer.ChannelPause(ChannelType.GameplaySounds, false);
        Engine.Run(0.2f);
        Assert.True(source.isPlaying);
        Engine.Run(0.2f);
        Assert.Null(source.clip);
    }

    [Fact]
    public void AnIgnorePauseClipPlaysOnUnlessThePauseIsForced()
    {
        var ui = Scene.Clip(ChannelType.Sounds);
        ui.IgnorePause = true;
        AudioPlayer.Play(ui);
        var source = Scene.SourceOf(ui);

        AudioPlayer.ChannelPause(ChannelType.Sounds, true);
        Assert.True(source.isPlaying);
        // The channel is a component on the source's own object.
        var channel = source.GetComponent<AudioChannel>();
        channel.ForcedSetPause(true);
        Assert.False(source.isPlaying);
        channel.ForcedSetPause(false);
        Assert.True(source.isPlaying);
    }

    [Fact]
    public void AChannelMadeLaterTakesItsTypesPauseState()
    {
        // The pause is set before any Music channel exists.
        AudioPlayer.ChannelPause(ChannelType.Music, true);
        var music = Scene.Clip(ChannelType.Music);
        music.InfinityLoop = true;
        AudioPlayer.Play(music, false, new CancellationTokenSource());
        Assert.False(Scene.SourceOf(music).isPlaying);

        AudioPlayer.ChannelPause(ChannelType.Music, false);
        Assert.True(Scene.SourceOf(music).isPlaying);
    }

    [Fact]
    public void AnAudioFaderLowersItsTypesWhileEnabledAndBringsThemBack()
    {
        var menu = Scene.Inactive("Menu");
        Scene.Add<AudioFader>(menu, "FadeToValue", 0.2f, "ChannelTypesToFade", new List<ChannelType> { ChannelType.Music }, "FadeDuration", 1f);
        menu.SetActive(true);
        Engine.Run(0.5f);
        Assert.InRange(Scene.Volume(ChannelType.Music), 0.3f, 0.9f);
        Engine.Run(0.6f);
        Assert.Equal(0.2f, Scene.Volume(ChannelType.Music), 3);
        Assert.Equal(1f, Scene.Volume(ChannelType.Sounds), 3);

        menu.SetActive(false);
        Engine.Run(0.7f);
        // 0.7 s after disabling, the volume is still 0.2; 1.9 s after, it is back at 1.
        Assert.Equal(0.2f, Scene.Volume(ChannelType.Music), 3);
        Engine.Run(1.2f);
        Assert.Equal(1f, Scene.Volume(ChannelType.Music), 3);
    }

    [Fact]
    public void TheLowestFadeRequestWinsUntilTheLastIsRemoved()
    {
        var fades = AudioFadeController.Instance;
        object menu = "menu", dialog = "dialog", hint = "hint";
        fades.AddData(menu, new FadeData(0.5f, 0, 0, 0, 0), ChannelType.Sounds);
        fades.AddData(menu, new FadeData(0.5f, 0, 0, 0, 0), ChannelType.GameplaySounds);
        Assert.Equal(0.5f, Scene.Volume(ChannelType.Sounds), 3);
        // 0.3 is below the 0.5 and 0.8 requests, so it wins however they are added.
        fades.AddData(dialog, new FadeData(0.3f, 0, 0, 0, 0), ChannelType.GameplaySounds);
        fades.AddData(hint, new FadeData(0.8f, 0, 0, 0, 0), ChannelType.GameplaySounds);
        Assert.Equal(0.3f, Scene.Volume(ChannelType.GameplaySounds), 3);
        Assert.Equal(1f, Scene.Volume(ChannelType.Music), 3);

        fades.RemoveData(dialog, ChannelType.GameplaySounds);
        Assert.Equal(0.5f, Scene.Volume(ChannelType.GameplaySounds), 3);
        fades.RemoveData(hint, ChannelType.GameplaySounds);
        Assert.Equal(0.5f, Scene.Volume(ChannelType.GameplaySounds), 3);
        // Requests are kept per owner and type: removing menu from GameplaySounds leaves its
        // Sounds request.
        fades.RemoveData(menu, ChannelType.GameplaySounds);
        Assert.Equal(1f, Scene.Volume(ChannelType.GameplaySounds), 3);
        Assert.Equal(0.5f, Scene.Volume(ChannelType.Sounds), 3);
        fades.RemoveData(menu, ChannelType.Sounds);
        Assert.Equal(1f, Scene.Volume(ChannelType.Sounds), 3);
    }

    [Fact]
    public void ATimedFadeMovesOverItsDuration()
    {
        var fades = AudioFadeController.Instance;
        fades.AddData(this, new FadeData(0.2f, 0, 0, 1, 1), ChannelType.Music);
        Engine.Tick();
        // One tick into a 1 s fade moves the volume only a little below 1.
        Assert.InRange(Scene.Volume(ChannelType.Music), 0.9f, 1f);
        Engine.Run(1.1f);
        Assert.Equal(0.2f, Scene.Volume(ChannelType.Music), 3);

        fades.RemoveData(this, ChannelType.Music);
        Engine.Run(0.5f);
        Assert.InRange(Scene.Volume(ChannelType.Music), 0.4f, 0.8f);
        Engine.Run(0.6f);
        Assert.Equal(1f, Scene.Volume(ChannelType.Music), 3);

        // A request during the fade back interrupts it and applies at once; the next one fades again.
        fades.AddData(this, new FadeData(0.2f, 0, 0, 0, 1), ChannelType.Music);
        fades.RemoveData(this, ChannelType.Music);
        Engine.Run(0.5f);
        fades.AddData("menu", new FadeData(0.9f, 0, 0, 1, 0), ChannelType.Music);
        Assert.Equal(0.9f, Scene.Volume(ChannelType.Music), 3);
        fades.AddData("dialog", new FadeData(0.5f, 0, 0, 1, 0), ChannelType.Music);
        Engine.Tick();
        // 0.5 is below 0.9, but this request fades, so one tick moves only a little toward it.
        Assert.InRange(Scene.Volume(ChannelType.Music), 0.85f, 0.9f);
    }

    [Fact]
    public void AnAudioListenerMoverTakesTheListener()
    {
        var camera = Scene.Inactive("Camera");
        camera.transform.position = new Vector3(0, 10, -10);
        Scene.Add<AudioListenerMover>(camera);
        camera.SetActive(true);
        Engine.Tick();
        // The listener is its own object, moved under the camera and to its position.
        var listener = Object.FindObjectOfType<AudioListener>().transform;
        Assert.Same(camera.transform, listener.parent);
        Assert.Equal(new Vector3(0, 10, -10), listener.position);
    }

    [Fact]
    public void ASingletonIsMadeOnDemandAndADuplicateDestroysItself()
    {
        var fades = AudioFadeController.Instance;
        Assert.Equal("AudioFadeController (Singleton)", fades.gameObject.name);
        Assert.Same(fades, AudioFadeController.Instance);

        var duplicate = new GameObject("Duplicate").AddComponent<AudioFadeController>();
        // A destroyed object converts to false, so the duplicate was destroyed inside
        // AddComponent.
        Assert.False(duplicate.gameObject);
        Assert.Same(fades, AudioFadeController.Instance);
    }
}
