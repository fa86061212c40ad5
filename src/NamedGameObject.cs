using UnityEngine;

/// <summary>
/// Named game object.
/// </summary>
/// <exclude />
public class NamedGameObject : Settings
{
    /// <exclude />
    public GameObject gameObject;

    /// <exclude />
    public NamedGameObject(GameObject go)
    {
        // Key comes from the object name, so duplicate names share a key.
        key = go.name;
        gameObject = go;
    }
}
