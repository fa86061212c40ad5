/*
 * Holds an employee's saved stats on top of the shared character data, and derives speed, hire
 * cost, salary and productivity from them. Stamina and productivity are experience-backed
 * properties. Their levels feed the salary, and their values set speed and the size of the stamina
 * pool. Hire cost and salary read scaling coefficients from the EmployeeManager singleton, so that
 * manager must exist before they are read. Experience comes in through GainExp, which looks up a
 * reward table by key, applies each entry through AddExp and shows a level-up notification for
 * each entry that succeeds.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class EmployeeData : CharacterData
{
    /// <summary>
    /// Base multiplier for speed, so a stamina value of 1 gives a speed of 0.4.
    /// </summary>
    private const float initialSpeed = 0.4f;

    public bool autoAssignOnStart = true;
    public ExperiencedProperty productivity;
    public ExperiencedProperty stamina;
    /// <summary>
    /// Spendable stamina pool, kept apart from stamina.currentValue, which acts as its full value.
    /// </summary>
    public float currentStamina;
    public int hireValue;
    public int initialSalary;
    public int salaryIncreasePerLeveledUpCharacteristics;
    public float initialStaminaConsumption;
    public string storageViewConfigName;
    public string mainCharacteristicStringId;

    [JsonIgnore]
    public override float speed
    {
        get
        {
            return initialSpeed * stamina.currentValue;
        }
    }

    [JsonIgnore]
    public int HireCost
    {
        get
        {
            // Only fraction 1 is scaled by the manager coefficient. For example, hireValue 100
            // with a coefficient of 1.2 floors to 120, while other fractions pay hireValue as is.
            return Mathf.FloorToInt(hireValue * (fraction == 1 ? EmployeeManager.Instance.GetHireIncreaseCoeff() : 1f));
        }
    }

    [JsonIgnore]
    public StorageViewSettings storageViewConfig
    {
        get
        {
            return Database<StorageViewSettings>.GetInstance().GetItem(storageViewConfigName);
        }
    }

    [JsonIgnore]
    public int levelsGained
    {
        get
        {
            // Sum of the four properties' current levels. Each level counted here adds
            // salaryIncreasePerLeveledUpCharacteristics to the salary below.
            return productivity.currentLevel +
                stamina.currentLevel +
                damage.currentLevel +
                health.currentLevel;
        }
    }

    [JsonIgnore]
    public int salary
    {
        get
        {
            // Example: initialSalary 50 with a coefficient of 1.1 floors to 55, and 5 per level
            // times 3 levels gained adds 15, giving 70.
            return (
                Mathf.FloorToInt(initialSalary * (fraction == 1 ? EmployeeManager.Instance.GetSalaryIncreaseCoeff() : 1f)) +
                salaryIncreasePerLeveledUpCharacteristics * levelsGained
            );
        }
    }

    /// <summary>
    /// Marked JsonIgnore, so these values are never written to saves.
    /// </summary>
    [JsonIgnore]
    public string tempStatus;
    [JsonIgnore]
    public bool tempSelection;

    public float GetProductivity()
    {
        // A pool strictly above the global low-stamina threshold uses normal productivity. At or
        // below the threshold the fatigued value applies.
        return currentStamina > StreamingAssetManager.Instance.GetSettings<GlobalSettings>().lowStaminaLevel
            ? productivity.currentValue
            : productivity.currentFatiguedValue;
    }

    public override CharacterData CreateInstanceFromPreset()
    {
        var clone = base.CreateInstanceFromPreset() as EmployeeData;
        // Gives the new instance its own stamina and productivity built from this preset's, and
        // starts it with a full stamina pool.
        clone.stamina = this.stamina.CreateInstanceFromPreset();
        clone.currentStamina = this.stamina.currentValue;
        clone.productivity = this.productivity.CreateInstanceFromPreset();
        return clone;
    }

    public override Settings Clone()
    {
        // currentStamina is left as the base clone produced it.
        var clone = base.Clone() as EmployeeData;
        clone.productivity = this.productivity.Clone();
        clone.stamina = this.stamina.Clone();
        return clone;
    }

    public override void SetupComponents(GameObject go)
    {
        base.SetupComponents(go);
        go.AddComponent<Employee>();
    }

    public void ConsumeStamina(float val)
    {
        // Nothing is consumed while currentEffects is null or holds a Tireless effect. The clamp
        // stops the pool from dropping below zero.
        if(this.currentEffects != null)
            if (!this.currentEffects.ContainsKey("Tireless"))
            {
                currentStamina = Mathf.Clamp(currentStamina - val, 0, currentStamina);
            }
    }

    public void RegenStamina(float val)
    {
        // No upper bound is applied here.
        currentStamina = currentStamina + val;
    }

    public bool CanGainExp(string expKey)
    {
        // Returns true as soon as one reward target is experienced and below its max level.
        // Unknown target names are ignored.
        ExpRewardSetting reward = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().GetExpReward(expKey);

        foreach (ExpCharRewardPair pair in reward.rewards)
        {
            switch (pair.targetCharacteristic)
            {
                case "productivity":
                    if (productivity.experienced && productivity.currentLevel < productivity.maxLevel)
                        return true;
                    break;
                case "damage":
                    if (damage.experienced && damage.currentLevel < damage.maxLevel)
                        return true;
                    break;
                case "health":
                    if (health.experienced && health.currentLevel < health.maxLevel)
                        return true;
                    break;
                case "stamina":
                    if (stamina.experienced && stamina.currentLevel < stamina.maxLevel)
                        return true;
                    break;

                default:
                    break;
            }
        }

        return false;
    }

    public bool AddExp(string skill, int amount)
    {
        // Returns true only when the matching property's AddExp does, and then adds a level event
        // under this character's key. Unknown skill names return false.
        switch (skill)
        {
            case "productivity":
                if (productivity.AddExp(amount))
                {
                    StatisticsTracker.TrackEvent(key + "_level_prod", 1, EventTrackingStrategy.Add);
                    return true;
                }
                break;
            case "damage":
                if (damage.AddExp(amount))
                {
                    StatisticsTracker.TrackEvent(key + "_level_damage", 1, EventTrackingStrategy.Add);
                    return true;
                }
                break;
            case "health":
                // Keeping the old value lets a level-up grow the current pool by the same amount.
                // For example, a rise from 100 to 110 adds 10 to currentHealth.
                float oldHealth = health.currentValue;
                if (health.AddExp(amount))
                {
                    currentHealth += health.currentValue - oldHealth;
                    StatisticsTracker.TrackEvent(key + "_level_health", 1, EventTrackingStrategy.Add);
                    return true;
                }
                break;
            case "stamina":
                float oldStamina = stamina.currentValue;
                if (stamina.AddExp(amount))
                {
                    StatisticsTracker.TrackEvent(key + "_level_stamina", 1, EventTrackingStrategy.Add);
                    currentStamina += stamina.currentValue - oldStamina;
                    return true;
                }
                break;

            default:
                break;
        }

        return false;
    }

    public void GainExp(string expKey, Vector3 pos)
    {
        ExpRewardSetting reward = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().GetExpReward(expKey);

        foreach (ExpCharRewardPair pair in reward.rewards)
        {
            // One notification is shown per reward entry that returns true, so two characteristics
            // leveling at once show two.
            if (AddExp(pair.targetCharacteristic, pair.reward))
                NotificationManager.ShowNotification(
                    LocalizationExtensions.Localize("ui_level_up"),
                    pos, Color.yellow, false);
        }
    }
}
