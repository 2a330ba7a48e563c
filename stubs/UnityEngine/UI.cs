// Stand-in for Unity's UI, events, scene management, video and the post-processing helper that the
// game's scripts call. The controls hold and return their state; clicks are the host's part.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// minValue and maxValue are plain fields here, so changing them leaves value as it was; in
        /// Unity they are properties whose setters clamp value again.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        float v;
        public float value
        {
            get { return v; }
            set { v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue); }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options = new List<OptionData>();
        int v;
        public int value { get { return v; } set { v = Mathf.Clamp(value, 0, Mathf.Max(options.Count - 1, 0)); } }
        public void ClearOptions()
        {
            options.Clear();
            v = 0;
        }
        public void AddOptions(List<string> texts)
        {
            foreach (var t in texts) options.Add(new OptionData(t));
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Only stores the object; Unity also sends a deselect event to the old selection and a
        /// select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Listeners added at run time; a copy made by Instantiate starts without them.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        internal List<Delegate> listeners = new List<Delegate>();
        internal Delegate[] Listeners { get { return (listeners ?? (listeners = new List<Delegate>())).ToArray(); } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in Listeners) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Listeners) a(arg0, arg1); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; private set; }
        internal Scene(string name) { this.name = name; }
    }

    /// <summary>Scenes are the builders that the host's part registers (Engine.AddScene), in build order.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }
        public static Scene GetActiveScene() { return Engine.activeScene; }
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        internal static void RaiseSceneLoaded(Scene scene)
        {
            if (sceneLoaded != null) sceneLoaded(scene, LoadSceneMode.Single);
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            string name = Engine.SceneName(buildIndex);
            return name == null ? "" : "Assets/Scenes/" + name + ".unity";
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip }
    public enum VideoAudioOutputMode { AudioSource }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        /// <summary>
        /// Width and height start at a fixed 480 by 270 and length at zero, all settable; in Unity
        /// they are read-only and come from the imported clip.
        /// </summary>
        public uint width { get; set; } = 480;
        public uint height { get; set; } = 270;
    }

    /// <summary>Prepares in a frame and plays for its clip's length in unscaled time.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        public bool playOnAwake = true;
        public VideoSource source;
        public VideoAudioOutputMode audioOutputMode;
        public VideoClip clip;
        int preparedFrame = -1;
        bool playing;
        float started;
        public Texture texture { get; private set; }

        /// <summary>
        /// Both audio calls do nothing here, so no sound plays; in Unity they route the clip's
        /// audio track to the given AudioSource.
        /// </summary>
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public void Prepare()
        {
            preparedFrame = Time.frameCount;
            texture = new RenderTexture((int)clip.width, (int)clip.height, 0);
        }
        public bool isPrepared { get { return preparedFrame >= 0 && Time.frameCount > preparedFrame; } }
        public void Play()
        {
            if (texture == null) Prepare();
            playing = true;
            started = Time.unscaledTime;
        }
        public void Stop() { playing = false; }
        public bool isPlaying { get { return playing && clip != null && Time.unscaledTime - started < clip.length; } }
    }
}

namespace UnityEngine.PostProcessing
{
    /// <summary>Stand-in for the post-processing package's helper: destroys an engine object.</summary>
    public static class GraphicsUtils
    {
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }
    }
}
