/*
 * Shows a heal room's heal speed and its electricity use with a minus prefix, such as "- 2". Setup
 * casts the data to HealRoomData and fills both labels at once.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class HealRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text healLabel;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageBackground;

    private HealRoomData data;

    public Type GetDataType()
    {
        return typeof(HealRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as HealRoomData;
        UpdateState();
    }
    
    public void UpdateState()
    {
        healLabel.text = data.healSpeed.ToString();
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
