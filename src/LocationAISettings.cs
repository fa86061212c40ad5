/*
 * Holds per-location AI settings: a weighted character list, an attack delay, a money cap and a
 * wallet. GetRandomCharacter picks an entry through HelperClass.WeightedRandom.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the needed characters and diffculty to AI locations
/// </summary>
/// <exclude />
[System.Serializable]
public class LocationAISettings : Settings
{
    public List<WeightedSettings> aiCharacterSet;
    public float attackDelay;
    public int maxMoney;

    /// <exclude />
    public float wallet;
    /// <exclude />
    public LocationAISettings()
    {
        // Defaults: an empty character list, no attack delay and a cap of 1000.
        aiCharacterSet = new List<WeightedSettings>();

        attackDelay = 0f;
        maxMoney = 1000;
    }

    public string GetRandomCharacter()
    {
        return HelperClass.WeightedRandom(aiCharacterSet);
    }

    public override Settings Clone()
    {
        LocationAISettings val = MemberwiseClone() as LocationAISettings;
        // MemberwiseClone copies the list reference, so the list is replaced here to keep the
        // clone's list separate from the original.
        val.aiCharacterSet = HelperClass.CloneSettings(aiCharacterSet);
        return val;
    }
}
