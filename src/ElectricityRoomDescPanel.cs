/*
 * Shows an electricity room's added electricity slots as a plus-prefixed label such as "+ 3".
 * Setup casts the data to ElectricityRoomData and fills the label at once.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class ElectricityRoomDescPanel : MonoBehaviour, IUITypedContainerItem
{
    [SerializeField] private Text label;

    private ElectricityRoomData data;
    
    public Type GetDataType()
    {
        return typeof (ElectricityRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as ElectricityRoomData;
        UpdateState();
    }

    public void UpdateState()
    {
        label.text = "+ " + data.electricitySlots;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
