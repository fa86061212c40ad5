/*
 * A StreamedSettings entry that holds a sprite cut from a texture region, along with a key, a
 * sub-name and a tag.
 */
using UnityEngine;

/// <summary>
/// Pixelart settings.
/// </summary>
public class NamedSprite : StreamedSettings
{
    /// <exclude />
    public string subName;
    /// <exclude />
    public string tag;
    /// <exclude />
    public Sprite sprite;

    /// <exclude />
    public NamedSprite(string name, string subname, string tagname, Texture2D tex, Rect rect)
    {
        key = name;
        subName = subname;
        tag = tagname;
        // The pivot sits at the rect's bottom-left corner, with 100 pixels per world unit.
        sprite = Sprite.Create(tex, rect, Vector2.zero, 100);
    }

    /// <exclude />
    public NamedSprite()
    {

    }
}
