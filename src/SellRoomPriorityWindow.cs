/*
 * Edits a sell room's product order and per-product sell flags through a list of rows that can be
 * moved up and paused. SellRoomData.sellOrder maps list positions to product numbers, while items
 * and sellSetup are indexed by product number, so each action first turns a position into a
 * product. SetRoomData must run before input is handled, because it stores the data and selects
 * the top row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SellRoomPriorityWindow : BlockInteractionWindow
{
    [SerializeField]
    private SellRoomPriorityItem[] items;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private Image moveUpButton;
    [SerializeField]
    private Image pauseButton;
    [SerializeField]
    private Image closeButton;

    private SellRoomData data;
    private SellRoomPriorityItem currSelected;

    public void SetRoomData(SellRoomData data)
    {
        this.data = data;
        // Each position's product row gets that position as its sorting index and sibling order.
        // For example, sellOrder {2, 0, 1} puts items[2] at the top with index 0.
        for (int i = 0; i < data.sellOrder.Length; i++)
        {
            int p = data.sellOrder[i];
            SellRoomPriorityItem item = items[p];
            item.Setup(i, data.sellSetup[p]);
            item.transform.SetSiblingIndex(i);
        }
        currSelected = container.GetChild(0).GetComponent<SellRoomPriorityItem>();
        InputManager.Select(currSelected.gameObject);
        UpdateButtonIconState();
    }

    public void ToggleSell(int i)
    {
        int product = data.sellOrder[i];
        // The row flips its own flag, and the result is written back into sellSetup for that
        // product.
        data.sellSetup[product] = items[product].ToggleSell();
    }

    private void MoveUp(int i)
    {
        //first cant go up
        if (i > 0)
        {
            int product = data.sellOrder[i];
            int product2 = data.sellOrder[i-1];

            SellRoomPriorityItem item = items[product];
            SellRoomPriorityItem item2 = items[product2];

            // Example with i = 2: the row at 2 takes index 1, the row at 1 takes index 2, entries
            // 1 and 2 of sellOrder swap, and MoveUp then sets the row to sibling 1, which pushes
            // the other row down. The sorting indices must be updated before that call.
            item.SetSorting(item.GetSortingIndex()-1);
            item2.SetSorting(item2.GetSortingIndex()+1);
           
            int tmp = data.sellOrder[i - 1];
            data.sellOrder[i - 1] = data.sellOrder[i];
            data.sellOrder[i] = tmp;

            currSelected.MoveUp();
        }
    }

    private void Update()
    {
        if(SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("Submit"))//Move Up.
        {
            // The row is read from the current EventSystem selection, and its sorting index is
            // used as its list position.
            currSelected = EventSystem.current.currentSelectedGameObject.GetComponent<SellRoomPriorityItem>();
            MoveUp(currSelected.GetSortingIndex());
        }
        if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("Option1"))//Pause/Play.
        {
            currSelected = EventSystem.current.currentSelectedGameObject.GetComponent<SellRoomPriorityItem>();
            ToggleSell(currSelected.GetSortingIndex());
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Register for gamepad enable/disable events
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist())
        {
            // Unregister for gamepad enable/disable events
            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }

    private void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            List<Image> images = new List<Image>() { moveUpButton, pauseButton, closeButton };
            List<string> actionMaps = new List<string>() { "Submit", "Option1", "Cancel" };

            GamepadUtilities.UpdateButtons(images, actionMaps);
        }
    }
}
