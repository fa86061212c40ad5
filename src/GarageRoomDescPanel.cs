/*
 * Shows a garage room's added truck slots as a plus-prefixed label such as "+ 1". Setup casts the
 * data to GarageRoomData and fills the label immediately.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class GarageRoomDescPanel : MonoBehaviour, IUITypedContainerItem
{
    [SerializeField] private Text label;

    private GarageRoomData data;

    public Type GetDataType()
    {
        return typeof (GarageRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as GarageRoomData;
        UpdateState();
    }

    public void UpdateState()
    {
        label.text = "+ " + data.truckSlots.ToString();
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
