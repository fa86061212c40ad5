/*
 * Starts a police raid on a building, sized from its junkies, its employees and the days since the
 * game began. Raids are rate-limited by canAttack, which is cleared when a raid starts and set
 * again by a one-shot event scheduled attackWaitTime days later. Cops are picked by level from the
 * location's ordered cop list. A bribe is priced from their count and levels, and the raid gets
 * the default dialog before entering.
 */
using System.Collections.Generic;
using UnityEngine;

public class InspectionManager
{
    public static InspectionManager Instance;

    public const string DEFAULT_DIALOG_ID = "dg_simplebribe_01";

    public float doorWaitTime = 0.1f;
    public float attackWaitTime = 0.1f;
    public bool canAttack = true;
    public InspectionManager()
    {
        Instance = this;
        // This value is used as a number of days in the cooldown scheduled at the end of a raid.
        attackWaitTime = StreamingAssetManager.Instance.GetSettings<GlobalSettings>().minDelayBetweenRaids;
    }

    public void SomeonePleaseCallThePolice(Building building)
    {
        if (canAttack)
        {
            if (Location.Instance.currentLocationSettings.cops == null || Location.Instance.currentLocationSettings.cops.Count == 0)
            {
                Debug.LogWarning("[InspectionManager] COPS LIST IS EMPTY");
            }
            canAttack = false;
            EventObjectRaid inspection = new EventObjectRaid(building.buildingSettings.nameKey, "police_car");
            
            // maxUnitLevel is the highest total of levels of any employee and caps the cop level.
            // hpdmgLevelTotal sums health and damage levels and sets the level budget.
            int maxUnitLevel = 0;
            int hpdmgLevelTotal = 0;
            foreach (Employee employee in building.characterManager.GetCharacters<Employee>())
            {
                if (maxUnitLevel < employee.GetEmployeeData().levelsGained)
                {
                    maxUnitLevel = employee.GetEmployeeData().levelsGained;
                }

                hpdmgLevelTotal += employee.GetEmployeeData().health.currentLevel + employee.GetEmployeeData().damage.currentLevel;
            }

            int junkieCount = building.characterManager.GetCharacters<Junkie>().Count;
            int unitCount = building.characterManager.GetCharacters<Employee>().Count;
            int day = Mathf.FloorToInt((float)TimeManager.getTimeSinceBeginningInDays());

            // Example: 6 junkies and 4 employees give (2 + 4) / 2 - 1 = 2 cops. At least one cop
            // is always requested.
            int copCount = Mathf.FloorToInt(Mathf.Max((((float)junkieCount / 3f) + (float)unitCount) / 2f - 1f, 1f));

            // Example: a total of 10 on day 10 gives 10 * (0.1 + 0.5) = 6 levels to spend.
            int sumCopLevel = Mathf.FloorToInt((float)hpdmgLevelTotal * ((float)day * 0.01f + 0.5f));

            // Caps the level at the highest index in the cop list, whose index is used as the
            // cop's level.
            int maxCopLevel = Mathf.Clamp(maxUnitLevel, 0, Location.Instance.currentLocationSettings.cops.Count - 1);

            if (Location.Instance.currentLocationSettings.cops.Count == 0)
            {
                Debug.LogError("There couldn't be a level without cops assigned");
            }
            List<string> characters = new List<string>();
            int curCopLevel = 0;
            int levelDesc = maxCopLevel;

            // Greedy fill: the strongest affordable level is added, then the search starts again
            // from maxCopLevel. With maxCopLevel 2, a budget of 6 and copCount 2, two level-2 cops
            // are picked. A budget of 0 fills every slot with cops[0], since level 0 always fits.
            while(characters.Count < copCount && curCopLevel <= sumCopLevel)
            {
                if(levelDesc > sumCopLevel - curCopLevel)
                {
                    levelDesc--;
                } else {
                    characters.Add(Location.Instance.currentLocationSettings.cops[levelDesc]);
                    curCopLevel += levelDesc;
                    levelDesc = maxCopLevel;
                }
            }
            if (characters.Count == 0)
            {
                characters.Add(Location.Instance.currentLocationSettings.cops[0]);
            }

            inspection.characters = characters.ToArray();

            // Example: 2 cops at a rate of 50 plus 4 levels at 10 give 140. A result of zero or
            // below falls back to 100.
            inspection.bribe = characters.Count * StreamingAssetManager.Instance.GetSettings<GlobalSettings>().perCopBribeRate + 
                                curCopLevel * StreamingAssetManager.Instance.GetSettings<GlobalSettings>().perCopLevelBribeRate;
            if (inspection.bribe <= 0)
                inspection.bribe = 100;
            inspection.dialogId = DEFAULT_DIALOG_ID;
            inspection.useDialogExits = true;
            inspection.UpdateDialogInfo();

            
            Debug.Log("Starting raid");
            Debug.Log("maxUnitLevel" + maxUnitLevel);
            Debug.Log("hpdmgLevelTotal" + hpdmgLevelTotal);
            Debug.Log("junkieCount" + junkieCount);
            Debug.Log("unitCount" + unitCount);
            Debug.Log("day" + day);
            Debug.Log("copCount" + copCount);
            Debug.Log("sumCopLevel" + sumCopLevel);
            Debug.Log("maxCopLevel" + maxCopLevel);
            Debug.Log("curCopLevel" + curCopLevel);
            Debug.Log("characters.Count" + inspection.characters.Length);
            Debug.Log("bribe:" + inspection.bribe);
            Debug.Log("Characters:");
            foreach (string key in characters)
            {
                Debug.Log(key);
            }
            Debug.Log("End");

            inspection.OnPreEnter("inspection");

            // Non-repeating event that opens raids again after the cooldown.
            TimeManager.ScheduleEvent(
                new ScheduledEvent(
                    System.TimeSpan.FromDays(attackWaitTime), 
                () =>
                {
                    canAttack = true;
                }, false));
        }
    }
}
