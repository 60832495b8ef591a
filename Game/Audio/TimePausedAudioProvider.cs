/*
 * Defines the audio channel kinds and a component that pauses or resumes every channel in its
 * serialized list through AudioPlayer; an empty list does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public enum ChannelType
{
    Sounds,
    Music,
    GameplaySounds,
    GameplayMusic
}

public class TimePausedAudioProvider : MonoBehaviour
{
    [SerializeField] ChannelType[] PausedChannels;

    public void ChangePauseState(bool isPause)
    {
        for (int i = 0; i < PausedChannels.Length; i++)
        {
            AudioPlayer.ChannelPause(PausedChannels[i], isPause);
        }

    }
}
