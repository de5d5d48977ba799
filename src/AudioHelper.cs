using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bridge to the sound engine: events by name, sound groups loaded by name, music and effects
/// volumes. No sound engine is built in, so it keeps the state and logs what it is asked.
/// </summary>
public static class AudioHelper
{
    public enum AudioEventType
    {
        General,
        MusicEvent
    }

    private const string LogTag = "AudioHelper";

    private static readonly Dictionary<string, int> _loadedGroups = new Dictionary<string, int>();
    private static float _musicVolume = 1f;
    private static float _sfxVolume = 1f;

    public static void fireAudioEvent(string eventName, AudioEventType type)
    {
        Debug.LogFormat("[{0}] {1} event {2} (music {3}, effects {4})", LogTag, type, eventName, _musicVolume, _sfxVolume);
    }

    /// <summary>
    /// Groups are counted, so a group loaded twice stays until it is unloaded twice.
    /// </summary>
    public static void loadAudioGroup(string group, string bank)
    {
        int count;
        _loadedGroups.TryGetValue(group, out count);
        _loadedGroups[group] = count + 1;
    }

    public static void unloadAudioGroup(string group)
    {
        int count;
        if (!_loadedGroups.TryGetValue(group, out count))
        {
            Debug.LogWarningFormat("[{0}] group {1} is not loaded", LogTag, group);
            return;
        }
        if (count > 1)
            _loadedGroups[group] = count - 1;
        else
            _loadedGroups.Remove(group);
    }

    public static void changeMusicVolume(float volume)
    {
        _musicVolume = Mathf.Clamp01(volume);
    }

    public static void changeSFXVolume(float volume)
    {
        _sfxVolume = Mathf.Clamp01(volume);
    }
}
