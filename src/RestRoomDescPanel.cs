/*
 * Shows a rest room's rest speed and its electricity use with a minus prefix, such as "- 2". Setup
 * casts the data to RestRoomData and fills both labels at once.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class RestRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text restLabel;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageBackground;

    private RestRoomData data;

    public Type GetDataType()
    {
        return typeof(RestRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as RestRoomData;
        UpdateState();
    }
    
    public void UpdateState()
    {
        restLabel.text = data.restSpeed.ToString();
        energyUsageLabel.text = "- " + data.electricityConsumption;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Returns the background behind the energy-usage text to IEnergyViewer callers.
    /// </summary>
    public Image GetEnergyLabel()
    {
        return energyUsageBackground;
    }
}
