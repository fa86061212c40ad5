/*
 * Shows a level as coloured pips, filling from the last image backwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelingViewControl : MonoBehaviour
{
    public Image[] levels;
    public Color complete;
    public Color incomplete;

    public void SetLevel (int level)
    {
        int end = levels.Length;

        for (int c = 0; c < end; ++c) {
            // For example, with 4 images and level 1, only levels[3] gets the complete colour.
            levels[end - c - 1].color = c < level ? complete : incomplete;
        }
    }
}
