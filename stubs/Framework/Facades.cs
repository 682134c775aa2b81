// Stand-in for the studio's in-house facades: localisation from Strings.json beside the game, analytics
// that print "[tracking] ..." instead of sending, and audio with no device (see AudioSource.Play).
using System;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// StartMusic replaces any playing track with a new source under this object and fades level from 0
/// toward 1; Update steps level toward its target with unscaled time, and musicLevel scales the
/// source's volume by it.
/// </summary>
public class LocalisationFacade
{
    JsonData strings = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Strings.json")));

    public string GetString(string key) { return (string)strings[key]; }
}

public class TrackingFacade
{
    public void LogMetric(string label, string action, bool flag) { Debug.Log("[tracking] " + action + ": " + label); }
    public void LogCustomMetric(string metricName) { Debug.Log("[tracking] " + metricName); }
}

public class AudioFacade : MonoBehaviour
{
    public static AudioFacade Instance;
    AudioSource music;
    float level;
    float targetLevel;
    float fadeSpeed;

    void Awake()
    {
        Instance = this;
    }

    public AudioSource PlaySound(string name, Transform parent = null, float volume = 1f, float delay = 0f, bool loop = false, float pitch = 1f)
    {
        AudioSource source = new GameObject(name).AddComponent<AudioSource>();
        if (parent) source.transform.parent = parent;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        return source;
    }

    public void StartMusic(string name, float fadeIn, bool loop, float volume)
    {
        StopMusic();
        music = PlaySound(name, transform, volume, 0f, loop);
        level = 0f;
        SetMusicVol(1f, fadeIn, 0f);
    }

    public void StopMusic(float fadeOut = 0f)
    {
        if (music) music.Stop();
        music = null;
    }

    /// <summary>Rising levels fade over fadeInTime, falling ones over fadeOutTime.</summary>
    public void SetMusicVol(float level, float fadeInTime, float fadeOutTime)
    {
        targetLevel = level;
        float time = (level > this.level ? fadeInTime : fadeOutTime);
        fadeSpeed = (time > 0f ? 1f / time : float.PositiveInfinity);
    }

    /// <summary>How loud the music is now, 0 with none.</summary>
    public float musicLevel
    {
        get { return music ? music.volume * level : 0f; }
    }

    void Update()
    {
        level = (float.IsInfinity(fadeSpeed) ? targetLevel : Mathf.MoveTowards(level, targetLevel, fadeSpeed * Time.unscaledDeltaTime));
    }
}
