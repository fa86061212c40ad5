/*
 * One row of the building management list. Setup links the row to the BuildingManagementWindow,
 * maps each sort tag to the background image of its column and fills the labels from a Building. A
 * double click or a submit asks the window to move the camera to the selected building. Selecting
 * the row highlights that building in the navigation bar.
 */
using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingManagementItem : BaseManagementItem<Building>, ISelectHandler {
    #region Fields

    [SerializeField] private Text nameLabel = null;
    [SerializeField] private Text electricityLabel = null;
    [SerializeField] private Text populationLabel = null;
    [SerializeField] private Text storageLabel = null;
    [SerializeField] private Text staffLabel = null;
    [SerializeField] private Text[] productionLabels = null;

    #endregion


    #region Overrides

    public override void Setup(Building itemData) {
        // The window is looked up before base.Setup; the click and submit handlers below cast
        // myWindow to reach MoveToSelectedBuilding.
        myWindow = UIManager.Instance.GetWindow<BuildingManagementWindow>();

        base.Setup(itemData);
        // The keys match BuildingManagementWindow's sort tags, so the tag passed to Highlight
        // names a column; each image is taken from its label's parent.
        highlightImages = new Dictionary<string, Image> {
            {"name", nameLabel.transform.parent.GetComponent<Image>()},
            {"energy", electricityLabel.transform.parent.GetComponent<Image>()},
            {"population", populationLabel.transform.parent.GetComponent<Image>()},
            {"storage", storageLabel.transform.parent.GetComponent<Image>()},
            {"staff", staffLabel.transform.parent.GetComponent<Image>()},
            {"prod1", productionLabels[0].transform.parent.GetComponent<Image>()},
            {"prod2", productionLabels[1].transform.parent.GetComponent<Image>()},
            {"prod3", productionLabels[2].transform.parent.GetComponent<Image>()},
            {"prod4", productionLabels[3].transform.parent.GetComponent<Image>()}
        };
        
        UpdateState();
    }

    public override void UpdateState() {
        base.UpdateState();

        nameLabel.text = data.name;
        electricityLabel.text = data.resourceManager.GetElectricityConsumption()
                                + " / " + data.resourceManager.GetElectricityCapacity();
        // Shows junkies over all residents; for example, 2 junkies and 5 citizens read "2 / 7".
        populationLabel.text = "" + data.characterManager.GetCharacters<Junkie>().Count
                                  + " / " + (data.characterManager.GetCharacters<Citizen>().Count +
                                             data.characterManager.GetCharacters<Junkie>().Count);
        storageLabel.text = data.storageManager.GetTotalCount()
                            + " / " + data.storageManager.GetCapacity();
        staffLabel.text = "" + data.characterManager.GetCharacters<Employee>().Count;

        // One total per production type, stored in slot type value minus one, so values 1 to 4
        // fill slots 0 to 3; only rooms with assigned workers count.
        float[] sums = new float[4];
        foreach (var prodRoom in data.layout.GetRooms<ProductionRoom>()) {
            if (prodRoom.GetRoom().HasAssignedWorkers()) {
                sums[(int)prodRoom.productionRoomData.productionType - 1] += prodRoom.GetTotalProduction();
            }
        }

        for (int i = 0; i < 4; i++) {
            productionLabels[i].text = "" + sums[i];
        }
    }

    public override void OnPointerClick(PointerEventData eventData) {
        base.OnPointerClick(eventData);
        // Only the second click of a double click moves the camera; a single click goes no further
        // than the base handler.
        if(eventData.clickCount == 2)
            (myWindow as BuildingManagementWindow)?.MoveToSelectedBuilding();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        (myWindow as BuildingManagementWindow)?.MoveToSelectedBuilding();
    }

    public override void OnSelect(BaseEventData eventData) {
        base.OnSelect(eventData);
        // Skipped when there is no navigation bar; otherwise old highlights are cleared before
        // this row's building is marked.
        if (SingletonMonoBehaviour<NavigationBar>.DoesInstanceExist()) {
            SingletonMonoBehaviour<NavigationBar>.Instance.ResetHighlights();
            SingletonMonoBehaviour<NavigationBar>.Instance.Highlight(data, null);
        }
    }

    #endregion
}
