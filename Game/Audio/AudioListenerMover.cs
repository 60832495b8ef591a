/*
 * On Start, passes this object's transform to AudioPlayer.UpdateListener.
 */
using UnityEngine;

public class AudioListenerMover : MonoBehaviour
{
    private void Start()
    {
        AudioPlayer.UpdateListener(transform);
    }
}
