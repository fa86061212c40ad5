/*
 * Shows a research room's research speed, taken from its production rate, and its electricity use
 * with a minus prefix. Setup casts the data to ResearchRoomData and fills both labels immediately.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class ResearchRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text researchSpeed;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageBackground;

    private ResearchRoomData data;

    public Type GetDataType()
    {
        return typeof(ResearchRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as ResearchRoomData;
        UpdateState();
    }
    
    public void UpdateState()
    {
        researchSpeed.text = data.productionRate.ToString();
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
