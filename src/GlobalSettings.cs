/*
 * Declares the serializable experience-reward types and GlobalSettings, a ScriptableObject holding
 * game-wide tuning values grouped under inspector headers. An ExpRewardSetting ties an activity
 * trigger string to a list of characteristic/reward pairs, and GetExpReward finds the setting for
 * a trigger.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ExpCharRewardPair
{
    /// <summary>
    /// Names the characteristic that receives the reward amount.
    /// </summary>
    public string targetCharacteristic;
    public int reward;
}

[System.Serializable]
public class ExpRewardSetting
{
    /// <summary>
    /// Matched by exact string equality in GetExpReward.
    /// </summary>
    public string activityTrigger;
    public ExpCharRewardPair[] rewards;
}

public class GlobalSettings : ScriptableObject
{
    [Header("Basic")]
    public int gameDayLengthInSeconds;
    public int defaultCellPrice;
    public float cellHollowingTime;
    public float automaticPreAssignmentDelay;
    public float spawnDelay;
    //speed of heal of enemy characters
    public float enemyHealSpeed;

    [Header("Hire")]
    public int hireRerollCost;
    public int maxHireListCount;

    [Header("AI")]
    public int easyIncome;
    public int normalIncome;
    public int hardIncome;

    [Header("Character")]
    public float femaleGenerationChance;
    public float incSalaryPerEmployee;
    public float incHireCostPerEmployee;
    public float lowStaminaLevel;
    public float midStaminaLevel;
    public float storedActionTime;
    public float minHealthLevelToHeal;

    /// <summary>
    /// Searched in array order by GetExpReward.
    /// </summary>
    public ExpRewardSetting[] experienceRewards;

    [Header("Locations order")]
    public string[] locations;

    [Header("DefaultProducts")]
    public string[] defaultProducts;

    [Header("ResearchSettings")]
    public List<ProductResearchData> researches;

    [Header("Weapon")]
    public string defaultWeapon;

    public int defaultMoneyStorageCap;

    [Header("WorldEditor")]
    public float maxLocationWidth;
    public float maxLocationHeight;
    public float maxLocationDepth;

    [Header("Sandbox")]
    public float minDistBetweenBuildings;
    public float maxDistBetweenBuildings;
    public int maxBuildingCount;

    [Header("Locks")]
    [ArrayPair]
    [SerializeField]
    public Lock[] locksDatabase;

    [Header("Inspection")]
    public int perCopBribeRate;
    public int perCopLevelBribeRate;

    [Tooltip("Ingame days")]
    public float minDelayBetweenRaids;

    /// <summary>
    /// Scans linearly and returns the first setting whose activityTrigger equals the key, so a
    /// later entry with the same trigger is never reached; an unknown key yields null.
    /// </summary>
    public ExpRewardSetting GetExpReward(string key)
    {
        foreach (var activity in experienceRewards)
        {
            if (activity.activityTrigger == key)
            {
                return activity;
            }
        }

        return null;
    }
}
