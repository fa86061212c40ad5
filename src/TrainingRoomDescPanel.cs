/*
 * Description panel for a training room, showing its training time with a "d" suffix, its stamina
 * multiplier and its electricity use. RoomShopWindow picks it for TrainingRoomData and tints the
 * background that GetEnergyLabel returns when free electricity is short.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using Torretix.UI;

public class TrainingRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text trainLabel;
    [SerializeField] private Text staminaLabel;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageBackground;
    
    private TrainingRoomData data;

    public Type GetDataType()
    {
        return typeof(TrainingRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as TrainingRoomData;

        UpdateState();
    }

    public void UpdateState()
    {
        trainLabel.text = data.trainingTime + "d";
        staminaLabel.text = "x" + data.staminaConsumption;
        energyUsageLabel.text = "- " + data.electricityConsumption;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public Image GetEnergyLabel()
    {
        return energyUsageBackground;
    }
}
