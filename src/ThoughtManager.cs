using UnityEngine;

/// <summary>
/// Turns thought keys ("employee_hired", "junkie_mad", ...) into the texts characters show in their
/// thought bubbles. The text of a key is the localization id "thought_" + key.
/// </summary>
public class ThoughtManager : SingletonMonoBehaviour<ThoughtManager>
{
    private const string thoughtIdPrefix = "thought_";

    /// <summary>
    /// Shows the thought at once, over any thought the character has; a character without a
    /// thought bubble is skipped.
    /// </summary>
    public void ForceCreateThought(string thoughtKey, ThoughtController target)
    {
        if (target == null)
        {
            return;
        }
        target.ShowThought((thoughtIdPrefix + thoughtKey).Localize());
    }
}
