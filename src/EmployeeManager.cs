/*
 * Keeps the list of hired employees and the registered employee rooms, and derives capacity, free
 * slots and the hire and salary coefficients from them. The constructor makes this instance the
 * global singleton that EmployeeData reads for cost and salary, and schedules a repeating daily
 * payroll. Hiring and firing go through AddEmployee, RemoveEmployee and FireEmployee, which also
 * update statistics counters. Selection helpers find each employee's character through its
 * building's character manager. The Generate methods build fresh employee instances from the
 * current location's character presets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EmployeeManager
{
    public static EmployeeManager Instance;

    private GlobalSettings settings;

    /// <summary>
    /// Recomputed on every read from the registered rooms, so adding or removing a room changes
    /// capacity at once.
    /// </summary>
    int capacity
    {
        get
        {
            int cap = 0;
            for(int i = 0; i < cachedEmployeeRooms.Count; i ++)
            {
                cap += cachedEmployeeRooms[i].employeeRoomData.employeeSlots;
            }
            return cap;
        }
    }

    private List<EmployeeData> employees;

    private List<EmployeeRoom> cachedEmployeeRooms = new List<EmployeeRoom>();

    /// <summary>
    /// A room that is already registered is ignored, so its slots are not counted twice.
    /// </summary>
    public void AddEmployeeRoom(EmployeeRoom employeeRoom)
    {
        if (!cachedEmployeeRooms.Contains(employeeRoom))
        {
            cachedEmployeeRooms.Add(employeeRoom);
        }
    }

    public void RemoveEmployeeRoom(EmployeeRoom employeeRoom)
    {
        if (cachedEmployeeRooms.Contains(employeeRoom))
        {
            cachedEmployeeRooms.Remove(employeeRoom);
        }
    }


    public EmployeeManager()
    {
        // Replaces any earlier singleton, so the last manager constructed is the one every caller
        // uses.
        Instance = this;
        employees = new List<EmployeeData>();
        settings = StreamingAssetManager.Instance.GetSettings<GlobalSettings>();

        // Repeating event, so payroll runs once per in-game day.
        TimeManager.ScheduleEvent(new ScheduledEvent(TimeSpan.FromDays(1), PaySallary, true));
    }

    public EmployeeData GetRandomEmployee()
    {
        return HelperClass.Random<EmployeeData>(employees);
    }

    public int GetEmployeeCount()
    {
        return employees.Count;
    }

    public int GetTotalEmployeeCount()
    {
        // Also counts employees still queued to spawn, so coefficients and free slots include
        // hires not yet in the list.
        return employees.Count + CharacterFactory.GetQueuedEmployeeSpawnCount(1);
    }

    public float GetHireIncreaseCoeff()
    {
        // A product of zero or below gives a neutral coefficient of 1. For example, 4 employees
        // with an increase of 0.05 give 1 + 0.2 = 1.2, so each hire raises the next hire's price.
        if (GetTotalEmployeeCount() * settings.incHireCostPerEmployee <= 0)
            return 1;
        return 1f + GetTotalEmployeeCount() * settings.incHireCostPerEmployee;
    }

    public float GetSalaryIncreaseCoeff()
    {
        // Follows the same rule as the hire coefficient, using the per-employee salary increase.
        if (GetTotalEmployeeCount() * settings.incSalaryPerEmployee <= 0)
            return 1;
        return 1f + GetTotalEmployeeCount() * settings.incSalaryPerEmployee;
    }

    public int GetEmployeeCapacity()
    {
        return capacity;
    }

    public void SelectCurrentlyUnassignedEmployee()
    {
        // Picks the first employee whose character exists, is not already selected and is not
        // busy, then stops.
        foreach (EmployeeData curEmployee in employees)
        {
            Character curCharacter = curEmployee.building.characterManager.GetCharacter(curEmployee);
            if (curCharacter != null && !SelectionManager.IsCurrentlySelected(curCharacter.GetComponent<Employee>()) && curCharacter.GetComponent<Employee>() != null && !curCharacter.GetComponent<Employee>().IsBusy())
            {
                SelectEmployee(curEmployee);
                break;
            }
        }
    }

    public void SelectEmployee(EmployeeData employeeData)
    {
        // Resets focus, selects the employee's character and centres the camera on it. The
        // character must exist, because its transform is read.
        SingletonMonoBehaviour<FocusManager>.Instance.RestoreMostFirstFocus();
        Character character = employeeData.building.characterManager.GetCharacter(employeeData);
        SingletonMonoBehaviour<CharacterSelection>.Instance.SelectCharacter(character);
        SingletonMonoBehaviour<CameraController>.Instance.MoveToPosition(character.transform.position);
    }

    public int GetCurrentUnassignedEmployeeCount()
    {
        int i = 0;
        // Entries without a building or character manager are skipped instead of counted.
        if (employees != null)
        {

            foreach (EmployeeData curEmployee in employees)
            {
                // sometimes data doesn't have a building
                if (curEmployee != null && curEmployee.building != null && curEmployee.building.characterManager != null)
                {
                    Character curCharacter = curEmployee.building.characterManager.GetCharacter(curEmployee);
                    if (curCharacter != null && curCharacter.GetComponent<Employee>() != null && !curCharacter.GetComponent<Employee>().IsBusy())
                    {
                        i++;
                    }
                }
            }
        }
        return i;
    }

    public void AddEmployee(EmployeeData employeeData)
    {
        // Updates two counters: the current number of each employee type and a cumulative hire
        // count.
        StatisticsTracker.TrackEvent(employeeData.key + "_number", 1, EventTrackingStrategy.Add);
        StatisticsTracker.TrackEvent("get_employee_" + employeeData.key, 1, EventTrackingStrategy.Add);
        Instance.employees.Add(employeeData);
    }

    public void RemoveEmployee(EmployeeData employeeData)
    {
        StatisticsTracker.TrackEvent(employeeData.key + "_number", -1, EventTrackingStrategy.Add);
        Instance.employees.Remove(employeeData);
    }

    public void FireEmployee(EmployeeData employee)
    {
        // Does nothing when the employee has no live character.
        if (employee.building.characterManager.GetCharacter(employee) != null)
        {
            Employee employeeCharacter = employee.building.characterManager.GetCharacter(employee).GetComponent<Employee>();

            SingletonMonoBehaviour<ThoughtManager>.Instance.ForceCreateThought("employee_fired", employeeCharacter.GetComponent<ThoughtController>());

            // The fighter is taken out of any ongoing fight before it walks away.
            if (employee.building.fightingManager.IsFighting())
            {
                employee.building.fightingManager.RemoveFighter(employeeCharacter.fighter);
            }

            // The employee is removed from the list right away, before its character has left, so
            // counts and payroll stop including it at once.
            RemoveEmployee(employee);
            employeeCharacter.LeaveBuilding(delegate (CharacterData d)
            {
                d.building.characterManager.RemoveCharacter(d, 1f);
                StatisticsTracker.TrackEvent("lose_employee", 1, EventTrackingStrategy.Add);
                StatisticsTracker.TrackEvent("lose_employee_" + employee.key, 1, EventTrackingStrategy.Add);
                // This runs after RemoveEmployee above, so a count of zero here means this was the
                // last employee.
                if (GetEmployeeCount() == 0)
                {
                    StatisticsTracker.TrackEvent("lose_all_employees", 1, EventTrackingStrategy.Add);
                }
            });
        }
    }

    List<EmployeeData> GetAllEmployees()
    {
        return Instance.employees;
    }

    public List<EmployeeData> GetEmployees(Predicate<EmployeeData> predicate = null)
    {
        // With no predicate, the live internal list is returned, so changes to it change the
        // roster. A predicate gives a new filtered list.
        if (predicate == null)
        {
            return employees;
        }
        else 
        {
            List<EmployeeData> filteredEmployees = new List<EmployeeData>();
            foreach (EmployeeData empl in GetAllEmployees())
            {
                if (predicate(empl))
                    filteredEmployees.Add(empl);
            }

            return filteredEmployees;
        }
    }

    public int GetAvailableSlots()
    {
        // Capacity minus employees minus queued spawns. The result is negative when rooms are
        // removed below the current headcount.
        return capacity - Instance.employees.Count - CharacterFactory.GetQueuedEmployeeSpawnCount(1);
    }

    public int GetTotalSallary()
    {
        int totalSalary = 0;
        foreach (EmployeeData employeeData in Instance.employees)
        {
            totalSalary += employeeData.salary;
        }
        return totalSalary;
    }

    public EmployeeData GenerateEmployee()
    {
        // Picks a random preset key from the current location. The as-cast gives null when the
        // preset is not employee data.
        return Database<CharacterData>.GetInstance().GetItem(HelperClass.Random<string>(Location.Instance.currentLocationSettings.characters)).CreateInstanceFromPreset() as EmployeeData;
    }

    public EmployeeData GenerateEmployeeWithIndex(int index)
    {
        return Database<CharacterData>.GetInstance().GetItem(Location.Instance.currentLocationSettings.characters[index]).CreateInstanceFromPreset() as EmployeeData;
    }

    public EmployeeData[] GenerateEmployeeList()
    {
        // Builds one instance per location character entry, in the same order as the entries.
        EmployeeData[] result = new EmployeeData[Location.Instance.currentLocationSettings.characters.Count];
        for (int i = 0; i < result.Length; i ++)
        {
            result[i] = Database<CharacterData>.GetInstance().GetItem(Location.Instance.currentLocationSettings.characters[i]).CreateInstanceFromPreset() as EmployeeData;
        }
        return result;
    }

    private void PaySallary()
    {
        int sum = 0;
        int salary = 0;
        for (int i = 0; i < employees.Count; i++)
        {
            if (employees[i] != null)
            {
                salary = employees[i].salary;
                // Only positive salaries are added to the total and shown above the character.
                if (salary > 0)
                {
                    sum = sum + salary;
                    Character character = employees[i].building.characterManager.GetCharacter(employees[i]);
                    if (character != null)
                        NotificationManager.ShowNotification("- " + salary,
                            character.transform.position + Vector3.up * 0.35f, Color.yellow, false);
                }
            }
        }

        // All salaries are charged as one transaction, and the location is saved right after.
        Wallet.Instance.TryProcessTransaction(-sum, true, true);
        StatisticsTracker.TrackEvent("pay_salary", sum, EventTrackingStrategy.Add);
        Location.Instance.Save();
    }
}
