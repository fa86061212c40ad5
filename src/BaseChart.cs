using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the UI charts: parts holds the images the last Setup made, one per value.
/// </summary>
public class BaseChart : MonoBehaviour
{
    protected Image[] parts;

    /// <summary>
    /// Destroys the parts; calling it with none made is harmless.
    /// </summary>
    public void Clear()
    {
        if (parts == null)
        {
            return;
        }
        foreach (Image part in parts)
        {
            if (part != null)
            {
                Destroy(part.gameObject);
            }
        }
        parts = null;
    }
}
