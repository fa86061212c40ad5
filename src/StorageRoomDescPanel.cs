/*
 * Description panel for a storage room that shows only its capacity, read from the storage model
 * settings. It is picked for StorageRoomData and, with no energy label, never gets electricity
 * tinting.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using Torretix.UI;

public class StorageRoomDescPanel : MonoBehaviour, IUITypedContainerItem
{
    [SerializeField] private Text label;

    private StorageRoomData data;

    public Type GetDataType()
    {
        return typeof(StorageRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as StorageRoomData;

        UpdateState();
    }

    public void UpdateState()
    {
        label.text = "" + data.storageViewConfig.storageModelSettings.GetCapacity();
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
