/*
 * Serializable list of employees available for hire. Removing one refills that same slot with a
 * freshly generated employee, which is remembered as the newest.
 */
using System;


[Serializable]
public class HireListData {
	public EmployeeData[] hireList;

    private EmployeeData newestEmployeeData;
	
    public EmployeeData GetNewestEmployeeData()
    {
        return newestEmployeeData;
    }

    public void RefillHireList(){
        hireList = EmployeeManager.Instance.GenerateEmployeeList();
	}
	
	/// <summary>
	/// Matches by reference, and every matching slot is regenerated.
	/// </summary>
	public void Remove(EmployeeData data){
		for(int i = 0; i < hireList.Length; i++)
			if(hireList[i] == data){
				hireList[i] = null;
                hireList[i] = EmployeeManager.Instance.GenerateEmployeeWithIndex(i);
                newestEmployeeData = hireList[i];
		}
	}
}
