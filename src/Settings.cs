using System;
using UnityEngine;

/// <summary>
/// Keeped easy editable in the Editor data.
/// </summary>
/// <exclude />
[System.Serializable]
public class Settings
{
    public string key;
    /// <exclude />
    public Settings SetKey(string k)
    {
        key = k;
        return this;
    }

    /// <exclude />
    public virtual Settings Clone()
    {
        return MemberwiseClone() as Settings;
    }
}

/// <summary>
/// Keeped as on the disk data, can be downloadable.
/// </summary>
/// <exclude />
[Serializable]
public class StreamedSettings : Settings
{
    public bool isDefault;

    // json path
    [Newtonsoft.Json.JsonIgnore]
    public string path;
}
