/*
 * Scene-persistent singleton that counts, per AudioClip, how many sources currently claim it. It
 * grants or refuses new claims against a limit the caller gives and wipes all counts whenever a
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    static AudioManager _audioManager;
    Dictionary<AudioClip, int> audioClips = new Dictionary<AudioClip, int>();

    /// <summary>
    /// When no instance exists, this creates a GameObject carrying the component, and that
    /// component's Awake registers it as the instance.
    /// </summary>
    public static AudioManager audioManager
    {
        get
        {
            if (_audioManager)
                return _audioManager;

            return new GameObject() { name = "AudioManager" }.AddComponent<AudioManager>();
        }
    }

    void Awake()
    {
        if (_audioManager)
        {
            // A second instance removes only its component, and the GameObject is still marked to
            // survive scene loads below.
            Destroy(this);
        }
        else
        {
            _audioManager = this;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        DontDestroyOnLoad(gameObject);
    }

    public Dictionary<AudioClip, int> GetDictionaryAudioClips()
    {
        return audioClips;
    }

    public bool AddClip(AudioClip audioClip, int count)
    {
        // A known clip gains a claim only while below count, so with count 2 the second claim
        // succeeds and the third is refused. A new clip is always accepted at 1, even when count
        // is 0.
        if (audioClips.ContainsKey(audioClip))
        {
            if (audioClips[audioClip] < count)
            {
                audioClips[audioClip]++;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            audioClips.Add(audioClip, 1);
            return true;
        }
    }

    public void DeleteClip(AudioClip audioClip)
    {
        // Unknown clips and counts already at zero are left alone, so counts never go negative.
        if (audioClips.ContainsKey(audioClip) && audioClips[audioClip] > 0)
        {
            audioClips[audioClip]--;
        }
    }
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Every newly loaded scene starts with empty counts.
        audioClips.Clear();
    }
}
