// Plays the scene's part, as Unity would load it: makes the assets and objects, sets their serialized
// fields before they wake, runs frames and toggles objects as a game would, and prints what a
// listener would hear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

var settings = ScriptableObject.CreateInstance<GameAudioSettings>();
settings.AudioMixer = new AudioMixer();
settings.SoundMixerGroup = new AudioMixerGroup { name = "Sounds" };
settings.MusicMixerGroup = new AudioMixerGroup { name = "Music" };
settings.GameplaySoundMixerGroup = new AudioMixerGroup { name = "GameplaySounds" };
settings.GameplayMusicMixerGroup = new AudioMixerGroup { name = "GameplayMusic" };

var theme = Clip("theme", 60, ChannelType.Music, infinityLoop: true);
var battle = Clip("battle", 60, ChannelType.GameplayMusic, infinityLoop: true);
var click = Clip("click", 0.1f, ChannelType.Sounds);
var engineHum = Clip("engine hum", 2, ChannelType.GameplaySounds, infinityLoop: true);
var explosion = Clip("explosion", 3, ChannelType.GameplaySounds);
explosion.IsCustom3DCurve = true;
// The last key's time, 40, becomes the explosion's max distance when it plays in 3D.
explosion.Custom3DCurve = new AnimationCurve { keys = new[] { new Keyframe(0, 1), new Keyframe(40, 0) } };
var siren = Clip("siren", 0.5f, ChannelType.Sounds);
// Looping without InfinityLoop, so Lifetime stops the siren after Duration, 1.5 s of real time.
siren.Looping = true;
siren.Duration = 1.5f;

// The settings are set while the object is inactive, so the player has them when it wakes and when
// it creates channels, which take their mixer groups from them.
Add<AudioPlayer>(Inactive("Audio Player"), "AudioSettings", settings).gameObject.SetActive(true);
Add<PlaySound>(Inactive("Menu Music"), "AudioContext", theme, "PlayOnStart", true).gameObject.SetActive(true);
Add<PlaySound>(Inactive("Level Music"), "AudioContext", battle, "PlayOnStart", true).gameObject.SetActive(true);
Add<PlaySoundWithDelay>(Inactive("Click Later"), "AudioContext", click, "Delay", 0.5f).gameObject.SetActive(true);
Engine.Tick();
Print("Start: the music plays, the click waits for its delay");
Engine.Run(0.5f);
Print("0.5 s later: the delayed click");

Add<AudioListenerMover>(Inactive("Camera", new Vector3(0, 10, -10))).gameObject.SetActive(true);
Engine.Tick();
Print("A camera with an AudioListenerMover takes the listener");

var tank = Inactive("Tank", new Vector3(5, 0, 0));
// With StopOnDisable, each enable makes a new cancellation source, and disabling the tank cancels
// it to stop the hum.
Add<PlaySound>(tank, "AudioContext", engineHum, "PlayOnEnable", true, "StopOnDisable", true);
// Plays when the tank is disabled, at the position it has then, (5, 0, 0).
Add<PlaySound>(tank, "AudioContext", explosion, "PlayOnDisable3D", true);
tank.SetActive(true);
Print("The tank is enabled: its engine hums");
tank.SetActive(false);
Engine.Tick();
Print("The tank is disabled: the hum stops and it explodes in 3D where it was");

var menu = Inactive("Pause Menu");
var pauser = Add<TimePausedAudioProvider>(menu, "PausedChannels", new[] { ChannelType.GameplaySounds, ChannelType.GameplayMusic });
Add<AudioFader>(menu, "FadeToValue", 0.2f, "ChannelTypesToFade", new List<ChannelType> { ChannelType.Music }, "FadeDuration", 1f);
menu.SetActive(true);
pauser.ChangePauseState(true);
Print("The pause menu opens: gameplay pauses, the music starts to fade");
Engine.Run(1);
Print("1 s later: the music is faded, the paused explosion was dropped");
pauser.ChangePauseState(false);
menu.SetActive(false);
Engine.Run(2);
Print("The menu closed 2 s ago: gameplay resumes, the music is back");

Add<PlaySound>(Inactive("Alarm"), "AudioContext", siren, "PlayOnEnable", true).gameObject.SetActive(true);
Print("An alarm plays a looping siren for 1.5 s");
// 1.6 s passes the siren's 1.5 s Duration. Siren and click are both Sounds, so a free Sounds
// channel exists and no new channel is made for the click.
Engine.Run(1.6f);
AudioPlayer.Play(click);
Print("1.6 s later: the siren has ended and a click takes its channel again");

AudioClipContext Clip(string name, float seconds, ChannelType type, bool infinityLoop = false)
{
    var context = ScriptableObject.CreateInstance<AudioClipContext>();
    // At 44100 samples a second, a length in seconds becomes seconds * 44100 samples: 0.1 s gives
    // 4410.
    context.Clip = AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
    context.ChannelType = type;
    // An infinite loop also sets Looping on the source, and Lifetime then ends it only on
    // cancellation.
    context.InfinityLoop = context.Looping = infinityLoop;
    return context;
}

// An object waits inactive while its components' fields are set, as in a scene being loaded.
GameObject Inactive(string name, Vector3 position = default)
{
    var gameObject = new GameObject(name);
    gameObject.SetActive(false);
    gameObject.transform.position = position;
    return gameObject;
}

T Add<T>(GameObject gameObject, params object[] fields) where T : Component
{
    var component = gameObject.AddComponent<T>();
    // Fields come as name and value pairs, so an odd count throws on the last name.
    for (var i = 0; i < fields.Length; i += 2)
        Engine.SetField(component, (string)fields[i], fields[i + 1]);
    return component;
}

void Print(string step)
{
    Console.WriteLine($"[{Time.realtimeSinceStartup:0.00} s] {step}");
    // Inactive objects are included; free channels have no clip and are left out.
    foreach (var source in Object.FindObjectsOfType<AudioSource>(true).Where(s => s.clip != null))
        Console.WriteLine($"  {source.clip.name} on {source.outputAudioMixerGroup.name}, volume {source.volume:0.00}, " +
            (source.spatialBlend > 0 ? $"3D at {source.transform.position}, max distance {source.maxDistance}" : "2D") +
            (source.isPlaying ? "" : ", paused"));
    var channels = Object.FindObjectsOfType<AudioChannel>(true);
    // Each type's mixer parameter is read back from decibels as a linear volume, 1 being full.
    Console.WriteLine("  mixer: " + string.Join(", ", Enum.GetValues<ChannelType>().Select(t =>
        $"{t} {FadeMixerGroup.GetVolume(settings.AudioMixer, t.ToString()):0.00} ({channels.Count(c => c.ChannelType == t)} channels)")));
    var listener = Object.FindObjectOfType<AudioListener>().transform;
    Console.WriteLine($"  listener under {listener.parent.name} at {listener.position}");
}
