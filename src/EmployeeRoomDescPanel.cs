/*
 * Shows an employee room's added employee slots as a plus-prefixed label such as "+ 2". Setup
 * casts the data to EmployeeRoomData and fills the label immediately.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeRoomDescPanel : MonoBehaviour, IUITypedContainerItem
{
    [SerializeField] private Text slots;

    private EmployeeRoomData data;
    
    public Type GetDataType()
    {
        return typeof (EmployeeRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as EmployeeRoomData;
        UpdateState();
    }

    public void UpdateState()
    {
        slots.text = "+ " + data.employeeSlots;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
