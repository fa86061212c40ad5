// Stand-in for the Audio Toolkit's AudioController (global namespace): a plain sound device with no
// output, written from the game's callers. Play and StopAll make no sound; SetCategoryVolume keeps
// the volume per category, readable with GetCategoryVolume.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    private static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    /// <summary>Plays nothing; there is no audio source to hand back, so the result is null.</summary>
    public static AudioSource Play(string audioID)
    {
        return null;
    }

    public static AudioSource Play(string audioID, Transform parentObj)
    {
        return null;
    }

    public static AudioSource Play(string audioID, Vector3 worldPosition, Transform parentObj = null)
    {
        return null;
    }

    public static void StopAll(float fadeOut = 0f)
    {
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    /// <summary>The volume last set for the category, 1 when never set.</summary>
    public static float GetCategoryVolume(string name)
    {
        float volume;
        return categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }
}
