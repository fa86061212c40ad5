/*
 * A placeholder container item that reports Building as its data type and returns its own
 * GameObject; setup, state updates and sorting do nothing.
 */
using Torretix.UI;
using System;
using UnityEngine;

public class BuildingManagementItemDescription : MonoBehaviour, IUITypedContainerItem
{
    public Type GetDataType()
    {
        return typeof(Building);
    }

    public void Setup(object itemData, IUIContainer container)
    {
    }

    public void UpdateState()
    {
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void SortBy(int sortKey) { }
}
