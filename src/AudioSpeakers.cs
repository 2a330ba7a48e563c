/*
 * Plays the listed clips back to back on one source, picking the next clip at random or in order
 * whenever the source stops playing.
 */
using UnityEngine;

public class AudioSpeakers : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip[] audioClips;
    int indexClip = -1;
    [SerializeField] bool RandomClip = true;

    void Start()
    {
        // Looping is off so the source stops at the clip's end and LateUpdate can move on.
        audioSource.loop = false;
    }

    void NextAudioClip()
    {
        if (RandomClip)
        {
            indexClip = Random.Range(0, audioClips.Length);
        }
        else
        {
            // indexClip starts at -1 so the first ordered clip is index 0, and with three clips
            // the order is 0, 1, 2, 0. Random mode can repeat a clip.
            indexClip++;
            if (indexClip == audioClips.Length)
            {
                indexClip = 0;
            }
        }
        audioSource.clip = audioClips[indexClip];
        audioSource.Play();
    }

    void LateUpdate()
    {
        if (!audioSource.isPlaying)
        {
            NextAudioClip();
        }
    }
}
