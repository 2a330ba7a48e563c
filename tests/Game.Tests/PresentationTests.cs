using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class PresentationTests : GameTest
{
    static Season SeasonFrom(string date)
    {
        using (var server = date == null ? null : new DateServer(0, date))
        {
            Environment.SetEnvironmentVariable("GAME_HTTP_PROXY", "http://127.0.0.1:" + (server == null ? 9 : server.Port));
            Engine.Start("StartScane");
            for (int i = 0; i < 500 && !Engine.Log.Any(l => l.Contains("ReadDate") || l.Contains("_Read_Date")); i++)
            {
                Engine.RunFrames(1);
                Thread.Sleep(10);
            }
            return GameManager.gameManager.season;
        }
    }

    [Fact]
    public void SeasonComesFromTheDateServer()
    {
        Assert.Equal(Season.Winter, SeasonFrom("14/12/2026"));
        var winter = Scenes.Obj("Snow");
        Engine.Set(winter.AddComponent<SeasonAtive>(), "season", Season.Winter);
        var leaves = Scenes.Obj("Leaves");
        Engine.Set(leaves.AddComponent<SeasonAtive>(), "season", Season.Winter);
        Engine.Set(leaves.GetComponent<SeasonAtive>(), "active", false);
        winter.SetActive(true);
        leaves.SetActive(true);
        Engine.RunFrames(1);
        Assert.Equal((true, false), (winter.activeSelf, leaves.activeSelf));

        NewSession();
        Assert.Equal(Season.Autumn, SeasonFrom("3/10/2027"));
        NewSession();
        Assert.Equal(Season.Summer, SeasonFrom(null));
        Assert.Contains(Engine.Log, l => l.StartsWith("Exception:") && l.Contains("_Read_Date"));
    }

    [Fact]
    public void CameraRendersThroughA480WideBufferAndTheCanvasFollows()
    {
        Engine.Start("StartScane");
        Engine.RunFrames(1);
        Data.EnabledGlitchg = true;
        StartToMenu();
        var camera = PixelPerfectCamera.pixelPerfectCamera;
        Assert.Equal((480, 270, 135f), (camera.GetScreenResolution().x, camera.GetScreenResolution().y, camera.GetCamera().orthographicSize));
        var vhs = (MovieTexture)Field(camera, "VHS");
        Assert.True(vhs.isPlaying);
        Engine.RunFrames(1);
        var buffer = Graphics.LastSource;
        var scanline = Graphics.LastMaterial.GetFloat("_yScanline");
        Engine.RunFrames(1);
        Assert.Equal((480, 270, FilterMode.Point), (buffer.width, buffer.height, buffer.filterMode));
        Assert.NotEqual(scanline, Graphics.LastMaterial.GetFloat("_yScanline"));
        Assert.Same(vhs, Graphics.LastMaterial.GetTexture("_VHSTex"));
        var scaler = Find<CanvasScaler>();
        Assert.Same(camera.GetCamera(), Find<Canvas>().worldCamera);

        Screen.SetResolution(1000, 565, false);
        Find<UIMenu>().ScreenResolution(0);
        Assert.Equal(new Vector2(480, 270), scaler.referenceResolution);
        Screen.SetResolution(1000, 565, false);
        camera.SetSize();
        Assert.Equal((272, 141f), (camera.GetScreenResolution().y, camera.GetCamera().orthographicSize));
        camera.enabled = false;
        Find<PixelPerfectUI>().enabled = false;
        Find<UIMenu>().ScreenResolution(1);
        Assert.Equal(272, camera.GetScreenResolution().y);
        Assert.Equal(new Vector2(480, 270), scaler.referenceResolution);
    }

    [Fact]
    public void ParallaxLayersScrollWrapAndSnap()
    {
        var go = Scenes.Obj("Background");
        var tile = new GameObject("Stars").transform;
        var parallax = go.AddComponent<Platformer.Parallax>();
        Engine.Set(parallax, "speed", 10f);
        Engine.Set(parallax, "_layers", Scenes.ArrayOf(typeof(Platformer.Parallax), "Layer",
            Scenes.Nested(typeof(Platformer.Parallax), "Layer", "tile", tile, "Distance", 2f, "Scale", 30f)));
        go.SetActive(true);
        Engine.RunSeconds(1);
        Assert.Equal(new Vector3(0, 25, 2), tile.localPosition);
        Engine.RunSeconds(0.13f);
        Assert.Equal(24f, tile.localPosition.y);
        Engine.RunSeconds(5);
        Assert.Equal(29f, tile.localPosition.y);
        Assert.InRange((float)Field(((Array)Field(parallax, "_layers")).GetValue(0), "_movement"), 0, 60);
    }

    [Fact]
    public void AudioIsLimitedPerClipAndSpeakersPlayInTurn()
    {
        Engine.Start("StartScane");
        var clip = AudioClip.Create("Shot", 4410, 1, 44100, false);
        var sources = new List<AudioSource>();
        Action add = () =>
        {
            var go = Scenes.Obj("Sound");
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            Engine.Set(go.AddComponent<AudioEvent>(), "audioSource", source);
            Engine.Set(go.GetComponent<AudioEvent>(), "MaxCount", 2);
            go.SetActive(true);
            sources.Add(source);
        };
        for (int i = 0; i < 3; i++) add();
        Assert.Equal(new[] { true, true, false }, sources.Select(s => s.enabled));
        sources[0].gameObject.SetActive(false);
        add();
        Assert.True(sources[3].enabled);
        Engine.RunFrames(1);
        Assert.Equal(2, AudioManager.audioManager.GetDictionaryAudioClips()[clip]);
        GameManager.LoadScane("MainMenu");
        Engine.RunSeconds(2.1f);
        Assert.Empty(AudioManager.audioManager.GetDictionaryAudioClips());

        var speakers = Scenes.Obj("Speakers");
        var radio = speakers.AddComponent<AudioSource>();
        Engine.Set(speakers.AddComponent<AudioSpeakers>(), "audioSource", radio);
        Engine.Set(speakers.GetComponent<AudioSpeakers>(), "audioClips", new[] { AudioClip.Create("A", 4410, 1, 44100, false), AudioClip.Create("B", 4410, 1, 44100, false) });
        Engine.Set(speakers.GetComponent<AudioSpeakers>(), "RandomClip", false);
        speakers.SetActive(true);
        var played = new List<string>();
        for (int i = 0; i < 20; i++)
        {
            Engine.RunFrames(1);
            if (played.Count == 0 || played.Last() != radio.clip.name) played.Add(radio.clip.name);
        }
        Assert.Equal(new[] { "B", "A", "B", "A" }, played.Take(4));
        Assert.False(radio.loop);
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShader()
    {
        Shader.Add("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        var bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        Engine.RunFrames(1);
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }
}
