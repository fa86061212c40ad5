/*
 * Runs one computer-controlled faction on game time: it earns money from the faction's buildings,
 * pays employee salaries, and repeatedly picks between reinforcing a short-staffed building,
 * launching an attack or buying a unit. The constructor schedules three repeating events, and the
 * hourly income event also re-runs the decision. CheckAIGoal chains the steps: CheckDefence
 * chooses a building that needs defenders, CheckAttack picks or keeps a target and may send
 * surplus employees, and TryBuyCharacter spends the wallet. State carried between ticks includes
 * the attack target and its planned time, the open movement transaction and the next unit to buy.
 * TryBuyCharacter spawns its unit at the defence target when CheckDefence has set one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AIController
{
    /// <summary>
    /// Preset key of the next unit to buy. It is re-rolled after each purchase and in ResetState,
    /// and a warning is logged when the roll gives null.
    /// </summary>
    string targetCharacterId;

    float hourlyIncome;
    /// <summary>
    /// Bonus added to each building's daily income, indexed by AIComplexity in the order easy,
    /// normal, hard, so AIComplexity must be 0, 1 or 2.
    /// </summary>
    readonly int[] incomeModifier;

    /// <summary>
    /// Faction id of this AI. AISettings reads locationAISettings[fraction - 2], so fraction 2 uses
    /// entry 0.
    /// </summary>
    readonly int fraction;

    const float hoursInDay = 24f;

    Building targetDefenceBuilding;
    Building targetAttackBuilding;

    /// <summary>
    /// Attack deadline in days since the game began. GetAttackBuilding sets it, failed launch
    /// checks push it back, and a launch sets it to 0.
    /// </summary>
    double plannedAttackTime = -1;

    /// <summary>
    /// Non-null while an attack group is under way. Its completion delegate sets it back to null,
    /// and CheckAttack refuses to launch while it is set.
    /// </summary>
    CharacterMovementTransaction movementTransaction;

    public AIController(int fractionId)
    {
        fraction = fractionId;

        // All three events repeat: income every game hour, a decision check every 0.1 hour (6
        // minutes) and salaries every game day.
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromHours(1), HourlyUpdate, true));
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromHours(0.1), CheckAIGoal, true));
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1), PaySalary, true));

        targetCharacterId = AISettings.GetRandomCharacter();

        GlobalSettings globalSettings = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();
        incomeModifier = new int[] { globalSettings.easyIncome, globalSettings.normalIncome, globalSettings.hardIncome };
    }

    static LocationSettings CurrLocationSettings => Location.Instance.currentLocationSettings;
    static int AIComplexity => CurrLocationSettings.aiComplexity;
    LocationAISettings AISettings => CurrLocationSettings.locationAISettings[fraction - 2];

    public bool CheckDefence()
    {
        // Picks at random among own buildings that are not fighting and hold fewer Employee
        // characters than their AIDefenceCount.
        targetDefenceBuilding = HelperClass.Random(Location.Instance.layout.GetBuildings(b => b.fraction == fraction &&
        !b.fightingManager.IsFighting() &&
        b.buildingSettings.ai.AIDefenceCount > b.characterManager.GetCharacters<Employee>().Count));

        // True means no building needs defenders, so CheckAIGoal moves on to attacking. False
        // leaves targetDefenceBuilding set as the spawn site for the next purchase.
        return targetDefenceBuilding == null ? true : false;
    }

    public bool CheckAttack()
    {
        // The current target is kept until it is cleared or captured, that is, until its fraction
        // equals this one. Only then is a new target drawn.
        targetAttackBuilding = (targetAttackBuilding == null || targetAttackBuilding.fraction == fraction) ?
        GetAttackBuilding() :
        targetAttackBuilding;

        if (targetAttackBuilding == null)
            return false;

        // Waits while the group is below AIMaxAttackCount and the deadline is still ahead. For
        // example, with a max of 5, 3 attackers, day 2.0 and a deadline of 2.5, it waits; after
        // day 2.5 it may go with 3 if that meets the minimum.
        if (GetAttackersCount() < targetAttackBuilding.buildingSettings.ai.AIMaxAttackCount &&
        TimeManager.getTimeSinceBeginningInDays() < plannedAttackTime)
        {
            return false;
        }
        else if (GetAttackersCount() < targetAttackBuilding.buildingSettings.ai.AIMinAttackCount ||
        IsAnyAIBuildingInBattle() ||
        targetAttackBuilding.fightingManager.IsFighting() ||
        movementTransaction != null)
        {
            // Each blocked check pushes the deadline back by 0.01 day while the faction still owns
            // a building.
            if (GetAIBuildingCount() > 0)
                plannedAttackTime += 0.01f;

            return false;
        }
        else
        {
            plannedAttackTime = 0;

            List<CharacterData> attackers = new List<CharacterData>();

            // Each own building that is not fighting gives up its employees beyond AIDefenceCount,
            // taken from the front of its list. A building with 7 employees and a defence count of
            // 3 gives indices 0 to 3. The break only leaves the inner loop, but the same test runs
            // for each later building, so the list never exceeds AIMaxAttackCount.
            foreach (Building building in Location.Instance.layout.GetBuildings(b => b.fraction == fraction && !b.fightingManager.IsFighting()))
            {
                for (int i = 0; i < building.characterManager.GetCharacters<Employee>().Count - building.buildingSettings.ai.AIDefenceCount; i++)
                {
                    if (attackers.Count >= targetAttackBuilding.buildingSettings.ai.AIMaxAttackCount)
                    {
                        break;
                    }
                    attackers.Add(building.characterManager.GetCharacters<Employee>()[i].GetEmployeeData());
                }
            }

            if (attackers.Count > 0)
            {
                // Local copies are captured by the delegates because targetAttackBuilding is set
                // to null further down, before the movement completes.
                Building targetBuilding = targetAttackBuilding;
                BuildingSettings bldSettings = targetBuilding.buildingSettings;
                SingletonMonoBehaviour<NavigationBar>.Instance.SetRaidAlarm(targetBuilding, true, fraction);

                // The delegate passed here shows a warning notification labelled with the
                // building's customName, or nameKey when that is empty. It then turns the raid
                // alarm off and clears movementTransaction so later attacks can launch.
                movementTransaction = new CharacterMovementTransaction(attackers, targetBuilding, false,
                    delegate
                        {
                            NotificationManager.AddInteractiveNotification(
                                new SelfDestroyingNotificationModel(
                                    "alarm",
                                    $"nt_ai_{fraction}_attacks",
                                    "move_to_district",
                                    0.1f,
                                    true,
                                    NotificationStyle.Warning,
                                    delegate
                                    {
                                        // Runs when the notification is used, and moves the camera
                                        // to the attacked building.
                                        SingletonMonoBehaviour<CameraController>.Instance.MoveToBuilding(targetBuilding);
                                    },
                                    string.IsNullOrEmpty(bldSettings.customName) ? bldSettings.nameKey : bldSettings.customName,
                                    string.Empty));
                            SingletonMonoBehaviour<NavigationBar>.Instance.SetRaidAlarm(targetBuilding, false, 1);
                            movementTransaction = null;
                        });
            }

            // The target is cleared even when no attacker was found. Returning true makes
            // CheckAIGoal skip buying a unit.
            targetAttackBuilding = null;
            return true;
        }
    }

    /// <summary>
    /// Weighted random pick among buildings of other fractions, using AIDropChance as the weight.
    /// Fraction-1 buildings are left out until attackDelay has passed. Returns null when there is
    /// no candidate.
    /// </summary>
    public Building GetAttackBuilding()
    {
        int dropChanceSum = 0;

        bool beforeAttackDelay = TimeManager.getTimeSinceBeginningInDays() <= AISettings.attackDelay;

        foreach (Building bld in Location.Instance.layout.GetBuildings(b => b.fraction != fraction))
        {

            if (bld.fraction == 1 && beforeAttackDelay)
                continue;
                
            dropChanceSum += bld.buildingSettings.ai.AIDropChance;
        }

        // Range with int bounds excludes the maximum. For weights 10 and 30 the sum is 40 and
        // values 0 to 39 are possible. Values 0 to 10 reach zero or below on the first building,
        // so it gets 11 of the 40 values and the second gets 29.
        int randomValue = UnityEngine.Random.Range(0, dropChanceSum);

        foreach (Building bld in Location.Instance.layout.GetBuildings(b => b.fraction != fraction))
        {

            if (bld.fraction == 1 && beforeAttackDelay)
                continue;

            randomValue -= bld.buildingSettings.ai.AIDropChance;

            if (randomValue <= 0)
            {
                // The chosen building's AIAttackTimeLimit, in days, becomes the deadline
                // CheckAttack uses to stop waiting for a full group.
                plannedAttackTime = TimeManager.getTimeSinceBeginningInDays() + bld.buildingSettings.ai.AIAttackTimeLimit;
                return bld;
            }
        }

        return null;
    }

    public bool IsAnyAIBuildingInBattle()
    {
        return Location.Instance.layout.GetBuildings(b => b.fraction == fraction && b.fightingManager.IsFighting()).Count > 0;
    }
    /// <summary>
    /// Sums employees minus AIDefenceCount over all own buildings, including fighting ones. A
    /// negative surplus lowers the total: a building with 5 employees and defence 2 plus one with 1
    /// employee and defence 3 gives 3 - 2 = 1.
    /// </summary>
    public int GetAttackersCount()
    {
        int counter = 0;

        foreach (Building bld in Location.Instance.layout.GetBuildings(b => b.fraction == fraction))
        {
            counter += bld.characterManager.GetCharacters<Employee>().Count - bld.buildingSettings.ai.AIDefenceCount;
        }

        return counter;
    }

    /// <summary>
    /// Each building adds a 24th of its daily income. For example, AIDailyIncome 100 with modifier
    /// 20 gives 5 per hour.
    /// </summary>
    public void HourlyUpdate()
    {
        // Holds only this hour's total, which is then added to the wallet.
        hourlyIncome = 0;

        foreach (Building bld in Location.Instance.layout.GetBuildings(b => b.fraction == fraction))
        {
            // The integer sum is divided by 24f, so the result keeps its fraction. The complexity
            // bonus is added once for each building.
            hourlyIncome += (bld.buildingSettings.ai.AIDailyIncome + incomeModifier[AIComplexity]) / hoursInDay;
        }

        AISettings.wallet += hourlyIncome;

        // Runs the decision right away so the new money can be spent in the same tick.
        CheckAIGoal();
    }

    /// <summary>
    /// Takes each employee's salary from the wallet once per game day. The code sets no lower
    /// limit, so the wallet can go negative.
    /// </summary>
    public void PaySalary()
    {
        foreach (Building bld in Location.Instance.layout.GetBuildings(b => b.fraction == fraction))
        {
            foreach (Employee e in bld.characterManager.GetCharacters<Employee>())
            {
                AISettings.wallet -= e.GetEmployeeData().salary;
            }
        }
    }

    public Building GetRandomAIBuilding()
    {
        return HelperClass.Random(Location.Instance.layout.GetBuildings(b => b.fraction == fraction));
    }

    public bool TryBuyCharacter()
    {
        // The cost check uses the database preset. A fresh instance is then created from that
        // preset, and its HireCost is what gets charged.
        if (AISettings.wallet >= (Database<CharacterData>.GetInstance().GetItem(targetCharacterId) as EmployeeData).HireCost)
        {
            EmployeeData unit = Database<CharacterData>.GetInstance().GetItem(targetCharacterId).CreateInstanceFromPreset() as EmployeeData;
            AISettings.wallet -= unit.HireCost;

            // The defence target set by CheckDefence takes priority. Otherwise any own building is
            // used.
            Building spawnBuilding = targetDefenceBuilding == null ? GetRandomAIBuilding() : targetDefenceBuilding;

            Debug.Log($"[AI{fraction}] bought character: {unit.key}");

            // defence is prior
            if (spawnBuilding == null)
                return false;

            // The spawn is queued. When the object exists, the delegate binds it to the building
            // and unit and toggles the entrance door.
            CharacterFactory.EnqueueSpawnRequest(spawnBuilding, delegate (GameObject go)
            {
                go.GetComponent<Character>().Setup(spawnBuilding, unit);

                spawnBuilding.layout.GetEntranceCell().ToggleDoor();
            });

            targetCharacterId = AISettings.GetRandomCharacter();

            if (targetCharacterId == null)
            {
                Debug.LogWarning("NO CHARACTER SET FOR THIS AI " + fraction);
            }

            return true;
        }
        return false;
    }

    public int GetAIBuildingCount()
    {
        return Location.Instance.layout.GetBuildings(b => b.fraction == fraction).Count;
    }

    /// <summary>
    /// Clears the targets, draws a new unit and re-runs the decision only when the faction still
    /// owns a building.
    /// </summary>
    public void ResetState()
    {
        targetCharacterId = AISettings.GetRandomCharacter();
        targetAttackBuilding = null;
        targetDefenceBuilding = null;
        plannedAttackTime = 0;

        if (GetAIBuildingCount() > 0)
            CheckAIGoal();
    }

    /// <summary>
    /// When defence is fine, targetDefenceBuilding is null, so a unit bought after a failed attack
    /// check spawns at a random own building. When defence is short, the purchase spawns at the
    /// building that needs it.
    /// </summary>
    public void CheckAIGoal()
    {
        if (CheckDefence())
        {
            if (!CheckAttack())
            {
                if (TryBuyCharacter())
                {
                    Debug.Log($"[AI{fraction}] bought attack");
                }
            }
        }
        else
        {
            if (TryBuyCharacter())
            {
                Debug.Log($"[AI{fraction}] bought defence");
            }
        }
    }
}
