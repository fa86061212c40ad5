using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Background pixel art of location settings.
/// </summary>
/// <exclude />
[System.Serializable]
public class LocationBackgroundSettings : StreamedSettings
{
    /// <exclude />
    public List<LocationBackgroundLayerSettings> layers = new List<LocationBackgroundLayerSettings>();

    public List<string> citizens;
    public int citizenCount;

    /// <summary>
    /// Used in FarmFactory game policy after digging has started, so that the ground doesn't look good
    /// </summary>
    public string groundDigTile;

    /// <summary>
    /// Tile for ground.
    /// </summary>
    public string groundTile;
    
    /// <summary>
    /// clouds, dust, confetti etc
    /// </summary>
    public string weatherEffect;

    /// <summary>
    /// Key of a gradient entry used for the sky.
    /// </summary>
    public string skyGradientKey;
}

//settings of one background image
/// <exclude />
[System.Serializable]
public class LocationBackgroundLayerSettings : Settings
{
    public int order;
    //paths to textures(it has to be png files)
    public List<string> sprites = new List<string>();
    /// <summary>
    /// Keeps 10 when the data omits it.
    /// </summary>
    public int quantity = 10;

    /// <summary>
    /// MemberwiseClone shares reference fields, so sprites is copied and the clone can be edited
    /// separately.
    /// </summary>
    public override Settings Clone()
    {
        LocationBackgroundLayerSettings val = MemberwiseClone() as LocationBackgroundLayerSettings;
        val.sprites = HelperClass.Clone(sprites);
        return val;
    }
}
