using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class ScreensaverManager : MonoBehaviour
{
    [SerializeField] RawImage image;

    [SerializeField] VideoClip videoCilp;
    [SerializeField] VideoPlayer videoPlayer;

    [SerializeField] AudioSource audioSource;

    void Start()
    {
        /* We want to control when the video starts */
        videoPlayer.playOnAwake = false;

        /* We want to control when the audio starts */
        audioSource.playOnAwake = false;

        StartCoroutine(playVideo());

    }
    /// <summary>
    /// Audio must be routed to the AudioSource before Prepare, otherwise the video plays silently.
    /// </summary>
    public IEnumerator playVideo()
    {
        /* Picture */
        videoPlayer.source = VideoSource.VideoClip;

        /* We want to send the video's audio to the audio source */

        /* Audio */
        videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

        /* At index 0, we enable the track */
        videoPlayer.EnableAudioTrack(0, true);

        /* At index 0, set the audio source */
        videoPlayer.SetTargetAudioSource(0, audioSource);

        /* Set video To Play then prepare Audio to prevent Buffering */
        videoPlayer.clip = videoCilp;
        videoPlayer.Prepare();

        /* Wait until video is prepared */
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }

        /* Assign the Texture from Video to RawImage to be displayed */
        image.texture = videoPlayer.texture;

        /* Play Video */
        videoPlayer.Play();

        /* Play Sound */
        audioSource.Play();

        // Returns when playback ends, so the continuation event fires without a skip.
        while (videoPlayer.isPlaying)
        {
            yield return null;
        }
        this.StopVideo();
    }

    [SerializeField,Header("Продолжение")]UnityEvent Next;
    /// <summary>
    /// The continuation runs only when Next is set; stopping coroutines stops the wait so the event
    /// cannot fire twice.
    /// </summary>
    public void StopVideo()
    {
        if (Next != null) 
        {
            StopAllCoroutines();
            Next.Invoke();
        }
    }
    public void ScaneButton(string nameScane)
    {
        GameManager.LoadScane(nameScane);
    }

    /// <summary>
    /// Fire1 skips the intro at any time, even before preparation finishes.
    /// </summary>
    private void Update()
    {
        if (Input.GetButtonDown("Fire1"))
            StopVideo();
    }
}
