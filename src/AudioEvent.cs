/*
 * Limits how many sources play one clip at once. On Awake the source asks AudioManager for a slot
 * and is disabled if refused, and on disable it gives back a slot it was granted.
 */
using UnityEngine;

public class AudioEvent : MonoBehaviour
{
    [SerializeField] int MaxCount;
    [SerializeField] AudioSource audioSource;

    void Awake()
    {
        audioSource.enabled = AudioManager.audioManager.AddClip(audioSource.clip, MaxCount);
    }

    void OnDisable()
    {
        if (audioSource.enabled)
            AudioManager.audioManager.DeleteClip(audioSource.clip);
    }
}
