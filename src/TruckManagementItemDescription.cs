/*
 * Container item for DeliveryTruck data that offers only its GameObject; setup, sorting and state
 * updates do nothing.
 */
using System;

using Torretix.UI;

using UnityEngine;

public class TruckManagementItemDescription : MonoBehaviour, Torretix.UI.IUITypedContainerItem {
    public Type GetDataType() {
        return typeof(DeliveryTruck);
    }

    public void Setup(object itemData, IUIContainer container) {
    }

    public void SortBy(int id) {
    }

    public void UpdateState() {
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
