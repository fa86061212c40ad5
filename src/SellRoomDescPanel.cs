/*
 * Description panel for a selling room in the room shop, showing its junkie count, stamina
 * multiplier and electricity use. RoomShopWindow uses GetDataType as the key that picks this
 * prefab for SellRoomData, and tints the image that GetEnergyLabel returns by electricity
 * availability.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using Torretix.UI;

public class SellRoomDescPanel : MonoBehaviour, IUITypedContainerItem, IEnergyViewer
{
    [SerializeField] private Text junkieLabel;
    [SerializeField] private Text staminaLabel;
    [SerializeField] private Text energyUsageLabel;
    [SerializeField] private Image energyUsageBackground;

    private SellRoomData data;

    public Type GetDataType()
    {
        return typeof(SellRoomData);
    }

    public void Setup(object itemData, IUIContainer container)
    {
        data = itemData as SellRoomData;

        UpdateState();
    }

    public void UpdateState()
    {
        junkieLabel.text = data.junkieCount.ToString();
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
