/*
 * Shows a money storage room's money cap with a dollar sign, such as "$500". Setup casts the data
 * to MoneyStorageRoomData and fills the label immediately.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class MoneyStorageRoomDescPanel : MonoBehaviour, IUITypedContainerItem
{
    [SerializeField] private Text label;

    private MoneyStorageRoomData data;

    public Type GetDataType()
    {
        return typeof (MoneyStorageRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as MoneyStorageRoomData;
        UpdateState();
    }

    public void UpdateState()
    {
        label.text = "$" + data.MoneyCap;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
