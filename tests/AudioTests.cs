using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests
{
    public AudioTests() => Scene.New();

    [Fact]
    public void PlaySoundOnStartPlaysItsClipOnAChannelThatIsFreedWhenTheClipEnds()
    {
        var clip = Scene.Clip(ChannelType.Sounds, 0.5f);
        Scene.Add<PlaySound>("Button", "AudioContext", clip, "PlayOnStart", true);
        Assert.Empty(Scene.Sources());

        Engine.Tick();
        var source = Assert.Single(Scene.Sources());
        Assert.True(source.isPlaying);
        Assert.Same(clip.Clip, source.clip);
        Assert.Same(Scene.Settings.SoundMixerGroup, source.outputAudioMixerGroup);

        Engine.Run(0.6f);
        Assert.False(source.isPlaying);
        Assert.Null(source.clip);
        AudioPlayer.Play(Scene.Clip(ChannelType.Sounds));
        Assert.Same(source, Assert.Single(Scene.Sources()));
        Assert.True(source.isPlaying);
    }
}
