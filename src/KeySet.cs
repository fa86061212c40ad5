/*
 * Serializable Settings subclasses that pair a key with a color, gradient or material.
 */
using UnityEngine;

[System.Serializable]
public class KeyColorPair : Settings
{
    public Color32 color;

    /// <summary>
    /// Excluded from JSON; computed from color.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public float Alpha
    {
        get { return color.a / 256.0f; }
    }
}

[System.Serializable]
public class KeyGradientPair : Settings
{
    public Gradient grad;
}

[System.Serializable]
public class KeyMaterialPair : Settings
{
    public Material mat;
}
