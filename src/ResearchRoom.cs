/*
 * Runs a research room. Each cell with a present employee sends research progress to
 * ProductManager, and the value that call returns is shown on that cell's progress bar.
 * ResearchRoomData attaches the ResearchRoom component, and OnRoomBuild allocates the per-cell
 * bars that Update indexes.
 */
using UnityEngine;
using Newtonsoft.Json;
using Rewired;
using Torretix.Input;

[System.Serializable]          
public class ResearchRoomData : RoomData {
    /// <summary>
    /// Research amount per unit of time and of employee productivity.
    /// </summary>
    public float productionRate;

    public override void SetupComponents(Room r) {
        base.SetupComponents(r);
        r.gameObject.AddComponent<ResearchRoom>();
    }
}

public class ResearchRoom : RoomBehaviour {
    
    private SlicedProgressBar[] progressBar;
    private bool gotAssignmentFlag;
    
    public ResearchRoomData researchRoomData => GetRoom().GetRoomData() as ResearchRoomData;

    /// <summary>
    /// Same per-cell loop as production: nothing runs while building, and a cell's bar is visible
    /// only while an employee is present there.
    /// </summary>
    private void Update() {
        if(!GetRoom().IsBuilding()) {
            for(int i = 0; i < researchRoomData.size; i++) {
                if(GetRoom().HasEmployeePresent(i)) {
                    progressBar[i].gameObject.SetActive(true);
                    Research(i);
                } else {
                    progressBar[i].gameObject.SetActive(false);
                }
            }
        }
    }
    
    /// <summary>
    /// UNAVAILABLE when the "FuncMutable" lock is off, AVAILABLE only for a finished room in a
    /// fraction-1 building, INACCESSIBLE otherwise.
    /// </summary>
    public override ActionAvailability IsDeleteAvailable() {
        if(!LockManager.Instance.GetLockState("FuncMutable")) {
            return ActionAvailability.UNAVAILABLE;
        }
        if(room.building.fraction == 1 && !room.IsBuilding()) {
            return ActionAvailability.AVAILABLE;
        } else {
            return ActionAvailability.INACCESSIBLE;
        }
    }
    
    /// <summary>
    /// Uses assigned employees and skips null entries, so a room with no assignments yields 0.
    /// </summary>
    public float GetTotalProduction() {
        var productivity = 0f;
        foreach (var employee in GetRoom().GetAssignedEmployees()) {
            if (employee != null) {
                productivity += employee.GetEmployeeData().GetProductivity();
            }
        }

        return researchRoomData.productionRate * productivity;
    }

    protected override void OnEmployeeReachedRoomCell(int index) {
        base.OnEmployeeReachedRoomCell(index);
        Employee employee = GetRoom().GetPresentEmployees()[index];
        
        // No local storage is involved here; the employee only starts working if TryClearStorage
        // returns false.
        if(!employee.TryClearStorage()) {
            employee.SetEmployeeState(CharacterState.Assigned);
            employee.animator.isWorking = true;
        }
    }
    
    protected override void OnEmployeeLeavesRoomCell(int index) {
        base.OnEmployeeLeavesRoomCell(index);
        var employee = GetRoom().GetPresentEmployees()[index];
        employee.animator.isWorking = false;
    }
    
    protected override void OnRoomBuild() {
        base.OnRoomBuild();   
        SingletonMonoBehaviour<NavigationBar>.Instance.UpdateCell(GetRoom().GetRoomCell(0));
        progressBar = new SlicedProgressBar[researchRoomData.size];
        
        for (int i = 0; i < researchRoomData.size; i++) {
            progressBar[i] = GameobjectHelpers.AttachGameObject(GetRoom().GetRoomCell(i).gameObject, "progressBar").GetComponentInChildren<SlicedProgressBar>();

            progressBar[i].transform.localPosition = Vector3.up * .16f;
            progressBar[i].Setup(new Vector2(32f, 3f), Color.white);
        }
    }
    
    /// <summary>
    /// The room keeps no progress of its own. It passes rate × productivity × deltaTime to
    /// ProductManager.Instance.Research, shows the returned value, and checks the employee's stats
    /// on every tick.
    /// </summary>
    private void Research(int i) {
        progressBar[i].SetProgress(ProductManager.Instance.Research(researchRoomData.productionRate * GetRoom().GetPresentEmployees()[i].GetEmployeeData().GetProductivity() * TimeManager.deltaTime));
        
        GetRoom().GetPresentEmployees()[i].CheckStats(out gotAssignmentFlag);
    }
}
