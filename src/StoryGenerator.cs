using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names and biographies of generated characters. The lists hold localization ids. A name id
/// counts up through maleNames and goes on through femaleNames, so one int names either. Story
/// characters of the dialogs ("scientist", "worker", ...) are named by the id "name_" + their id.
/// </summary>
public class StoryGenerator : SingletonMonoBehaviour<StoryGenerator>
{
    private const string storyNameIdPrefix = "name_";

    [SerializeField] private List<string> maleNames;
    [SerializeField] private List<string> femaleNames;
    [SerializeField] private List<string> biographies;

    /// <summary>
    /// A random male name; the skin does not narrow the choice.
    /// </summary>
    public int GenerateNameID(string characterSkin)
    {
        return Random.Range(0, maleNames.Count);
    }

    public int GenerateFemaleNameID(string characterSkin)
    {
        return maleNames.Count + Random.Range(0, femaleNames.Count);
    }

    public int GenerateBioID()
    {
        return Random.Range(0, biographies.Count);
    }

    /// <summary>
    /// The localized name; an id outside both lists has no name and gives an empty string.
    /// </summary>
    public string GetNameByID(int id)
    {
        if (id >= 0 && id < maleNames.Count)
        {
            return maleNames[id].Localize();
        }
        id -= maleNames.Count;
        if (id >= 0 && id < femaleNames.Count)
        {
            return femaleNames[id].Localize();
        }
        return string.Empty;
    }

    public string GetNameByID(string id)
    {
        return (storyNameIdPrefix + id).Localize();
    }
}
