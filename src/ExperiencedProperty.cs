/*
 * A levelled stat: a base value that grows with level, experience toward the next level, and
 * runtime add and multiply modifiers. currentUnmodifiendValue derives the base from the level,
 * currentValue folds in the bound modifiers in the order they were added, and currentFatiguedValue
 * scales that value when fatigue is on. CreateInstanceFromPreset turns a preset into a
 * per-character copy and can roll a random initial value.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ExperiencedProperty
{
    public bool experienced;
    public bool randomized;
    public bool fatigue;
    public bool multiply;
    public float minInitialValue;
    public float maxInitialValue;
    public float initialValue;
    public int currentLevel;
    public int maxLevel;
    public int rounding;
    public float levelUpStatsGrow;
    public float initialLevelExperienceCap;
    public float nextLevelExperienceCoefficient;
    public float experience;
    public float fatigueCoefficient;
    /// <summary>
    /// Modifiers are not serialized, and both kinds of copy get a fresh empty list.
    /// </summary>
    [JsonIgnore] private List<UpgradePropertyChange> boundPropChange = new List<UpgradePropertyChange>();

    [JsonIgnore]
    public float currentValue
    {
        get
        {
            float currVal = currentUnmodifiendValue;
            // Order matters: with a base of 10, Add 5 then Mul 2 gives 30, while Mul 2 then Add 5
            // gives 25. Other change types are skipped.
            for (int i = 0; i < boundPropChange.Count; i++)
            {
                if (boundPropChange[i].type == UpgradePropertyChangeType.Add)
                {
                    currVal += boundPropChange[i].val;
                }
                else if (boundPropChange[i].type == UpgradePropertyChangeType.Mul)
                {
                    currVal *= boundPropChange[i].val;
                }
            }
            return HelperClass.Round(currVal, rounding);
        }
    }

    [JsonIgnore]
    public float currentUnmodifiendValue
    {
        get
        {
            // Multiply mode grows by a factor per level and additive mode grows linearly. Base 10
            // with grow 1.1 at level 2 gives 12.1; base 10 with grow 2 at level 3 gives 16. A stat
            // without experience returns the rounded initialValue.
            return HelperClass.Round(experienced ?
                multiply ?
                    initialValue * Mathf.Pow(levelUpStatsGrow, currentLevel) :
                    initialValue + levelUpStatsGrow * currentLevel
                : initialValue, rounding);
        }
    }

    [JsonIgnore]
    public float currentFatiguedValue
    {
        get
        {
            return (fatigue ? fatigueCoefficient : 1) * currentValue;
        }
    }

    [JsonIgnore]
    public float nextLevelExperience
    {
        get
        {
            // Cap 100 with coefficient 1.5 gives 225 at level 2.
            return HelperClass.Round(initialLevelExperienceCap * Mathf.Pow(nextLevelExperienceCoefficient, currentLevel), 0);
        }
    }

    [JsonIgnore]
    public float levelProgress
    {
        get
        {
            // 50 experience toward a 200 threshold gives 0.25.
            return experience / nextLevelExperience;
        }
    } 
    public void AddPropChange(UpgradePropertyChange change)
    {
        boundPropChange.Add(change);
    }

    public void RemovePropChange(UpgradePropertyChange change)
    {
        boundPropChange.Remove(change);
    }

    /// <summary>
    /// Gains at most one level per call and drops the overflow. With 190 of 200 experience, adding
    /// 30 levels up and sets experience to 0, so the extra 20 is lost. A stat at its max level, or
    /// one without experience, gains nothing and returns false.
    /// </summary>
    public bool AddExp(int amount)
    {
        if (experienced)
        {
            if (currentLevel < maxLevel)
            {
                experience += amount;
                if (experience >= nextLevelExperience)
                {
                    currentLevel++;
                    experience = 0;
                    return true;
                }
            }
        }
        return false;
    }

    public void SilentRandomize()
    {
        // Rerolls this instance in place whether or not randomized is set.
        initialValue = UnityEngine.Random.Range(minInitialValue, maxInitialValue);
    }

    public ExperiencedProperty CreateInstanceFromPreset()
    {
        ExperiencedProperty prop = MemberwiseClone() as ExperiencedProperty;
        if (randomized)
        {
            prop.initialValue = UnityEngine.Random.Range(minInitialValue, maxInitialValue);
        }
        // Gives the instance its own modifier list instead of the preset's.
        prop.boundPropChange = new List<UpgradePropertyChange>();
        return prop;
    }

    public ExperiencedProperty Clone()
    {
        ExperiencedProperty prop = MemberwiseClone() as ExperiencedProperty;
        prop.boundPropChange = new List<UpgradePropertyChange>();
        return prop;
    }

}
