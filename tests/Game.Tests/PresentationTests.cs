/*
 * Checks what the player sees and hears: the season taken from a local date server, and the
 * pixel-perfect camera's low-resolution buffer with its VHS effect and the canvas scaling that
 * follows it. It also covers parallax scrolling, the menu playlist, the limit on simultaneous
 * copies of one audio clip, and caching in MaterialFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class PresentationTests : GameTest
{
    /// <summary>Starts the game to MainMenu with the date server answering the date; whether it snows there.</summary>
    static bool SnowsOn(string date)
    {
        // A date server is started on port 0 with the given answer, and its actual port comes from
        // Port. With no date, the proxy points at port 9, so the request fails.
        using (var server = date == null ? null : new DateServer(0, date))
        {
            Environment.SetEnvironmentVariable("GAME_HTTP_PROXY", "http://127.0.0.1:" + (server == null ? 9 : server.Port));
            StartToMenu();
            // The result is the active state of the canvas child named Snow.
            return Find<Canvas>().transform.Cast<Transform>().First(t => t.name == "Snow").gameObject.activeSelf;
        }
    }

    [Fact]
    public void SeasonComesFromTheDateServer()
    {
        Assert.True(SnowsOn("14/12/2026"));
        Assert.Equal(Season.Winter, GameManager.gameManager.season);
        NewSession();
        Assert.False(SnowsOn("3/10/2027"));
        Assert.Equal(Season.Autumn, GameManager.gameManager.season);
        NewSession();
        Assert.False(SnowsOn(null));
        Assert.Equal(Season.Summer, GameManager.gameManager.season);
        // A failed date request is logged from _Read_Date, and the season stays Summer.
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
        // The camera renders at 480x270 with orthographic size 135, half the buffer height, so one
        // world unit covers one buffer pixel.
        Assert.Equal((480, 270, 135f), (camera.GetScreenResolution().x, camera.GetScreenResolution().y, camera.GetCamera().orthographicSize));
        var vhs = (MovieTexture)Field(camera, "VHS");
        Assert.True(vhs.isPlaying);
        Engine.RunFrames(1);
        var buffer = Graphics.LastSource;
        var scanline = Graphics.LastMaterial.GetFloat("_yScanline");
        Engine.RunFrames(1);
        // The blit source is a 480x270 buffer with point filtering, which keeps pixels hard-edged
        // when scaled up.
        Assert.Equal((480, 270, FilterMode.Point), (buffer.width, buffer.height, buffer.filterMode));
        // The scanline offset in the blit material changes between frames, and the VHS movie is
        // bound as _VHSTex.
        Assert.NotEqual(scanline, Graphics.LastMaterial.GetFloat("_yScanline"));
        Assert.Same(vhs, Graphics.LastMaterial.GetTexture("_VHSTex"));
        var scaler = Find<CanvasScaler>();
        Assert.Same(camera.GetCamera(), Find<Canvas>().worldCamera);

        Screen.SetResolution(1000, 565, false);
        Find<UIMenu>().ScreenResolution(0);
        // At any window size, the canvas reference resolution stays 480x270.
        Assert.Equal(new Vector2(480, 270), scaler.referenceResolution);
        Screen.SetResolution(1000, 565, false);
        camera.SetSize();
        Assert.Equal((272, 141f), (camera.GetScreenResolution().y, camera.GetCamera().orthographicSize));
        camera.enabled = false;
        Find<PixelPerfectUI>().enabled = false;
        Find<UIMenu>().ScreenResolution(1);
        // With the camera and PixelPerfectUI disabled, a resolution change leaves the camera's
        // buffer and the scaler as they were.
        Assert.Equal(272, camera.GetScreenResolution().y);
        Assert.Equal(new Vector2(480, 270), scaler.referenceResolution);
        Screen.SetResolution(400, 300, false);
        camera.SetSize();
        Assert.Equal(150f, camera.GetCamera().orthographicSize);
    }

    [Fact]
    public void ParallaxLayersScrollWrapAndSnap()
    {
        StartToMenu();
        ToScene("Level0");
        var layers = (Array)Field(Find<Platformer.Parallax>(), "_layers");
        Func<int, Vector3> at = i => ((Transform)Field(layers.GetValue(i), "tile")).localPosition;
        var before = new[] { at(0), at(2) };
        Engine.RunSeconds(1);
        // The layers sit at depths 2 and 6. Downward movement is measured modulo the 270-unit
        // wrap: a start y of 2 and an end y of 267 give (2 - 267 + 270) % 270 = 5, which lies
        // inside layer 0's range of 4 to 6 per second.
        Assert.Equal((2f, 6f), (at(0).z, at(2).z));
        Assert.InRange((before[0].y - at(0).y + 270) % 270, 4, 6);
        Assert.InRange((before[1].y - at(2).y + 270) % 270, 1, 3);
        // Tile positions stay on whole units.
        Assert.Equal(0, at(0).y % 1);
        float movement = (float)Field(layers.GetValue(0), "_movement");
        Engine.RunSeconds(54);
        // After 54 more seconds, _movement is within one of its earlier value.
        Assert.InRange((float)Field(layers.GetValue(0), "_movement"), movement - 1, movement + 1);
    }

    [Fact]
    public void AudioIsLimitedPerClipAndSpeakersPlayInTurn()
    {
        StartToMenu();
        var radio = (AudioSource)Field(Find<AudioSpeakers>(), "audioSource");
        var played = new List<string>();
        for (int i = 0; i < 800; i++)
        {
            Engine.RunFrames(1);
            if (played.Count == 0 || played.Last() != radio.clip.name) played.Add(radio.clip.name);
        }
        // Over 800 frames the radio plays the three menu themes in order and starts again from the
        // first, with loop off so each clip ends.
        Assert.Equal(new[] { "Menu Theme 1", "Menu Theme 2", "Menu Theme 3", "Menu Theme 1" }, played);
        Assert.False(radio.loop);

        ToScene("Level0");
        var explosion = Scenes.Prefabs["Explosion"];
        var clip = explosion.GetComponent<AudioSource>().clip;
        var sources = Enumerable.Range(0, 3).Select(i => UnityEngine.Object.Instantiate(explosion).GetComponent<AudioSource>()).ToList();
        // Only two sources of one clip play at once, so the third is disabled, and destroying it
        // frees no slot.
        Assert.Equal(new[] { true, true, false }, sources.Select(s => s.enabled));
        UnityEngine.Object.Destroy(sources[2].gameObject);
        Engine.RunFrames(1);
        Assert.False(UnityEngine.Object.Instantiate(explosion).GetComponent<AudioSource>().enabled);
        Engine.RunSeconds(1.1f);
        Assert.True(sources[0] == null);
        // Once the first explosions are destroyed, the clip's count is back to 0 and a new
        // explosion plays.
        Assert.Equal(0, AudioManager.audioManager.GetDictionaryAudioClips()[clip]);
        Assert.True(UnityEngine.Object.Instantiate(explosion).GetComponent<AudioSource>().enabled);
        GameManager.LoadScane("MainMenu");
        Engine.RunSeconds(2.1f);
        // Loading another scene clears the per-clip counts.
        Assert.Empty(AudioManager.audioManager.GetDictionaryAudioClips());
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShader()
    {
        Shader.Add("Hidden/Post FX/Bloom");
        var factory = new MaterialFactory();
        var bloom = factory.Get("Hidden/Post FX/Bloom");
        Assert.Equal("PostFX - Bloom", bloom.name);
        // A second Get for the same shader returns the cached material, and an unknown shader name
        // throws.
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        factory.Dispose();
        Engine.RunFrames(1);
        // Dispose destroys the cached materials, which compare equal to null a frame later, and
        // Get then builds a new one.
        Assert.True(bloom == null);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }
}
