/*
 * Lists every location from the global settings and starts the one the player picks. Open refills
 * the container and selects its first entry. The container's click callback stores the chosen
 * settings and shows their description. A double click, the Submit action or OnStartClicked then
 * loads that location's level and closes the window. The container, Rewired Submit and gamepad
 * subscriptions are added in OnEnable and removed in OnDisable.
 */
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry window (if no explicitly loaded game) that represents all available locations to choose.
/// </summary>
public class LevelSelectionWindow : BlockInteractionWindow
{
    [SerializeField]
    private Text descriptionLabel;

    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private BaseContainer container;

    private LocationSettings selectedLocationSettings;

    [Header("Controls")]
    [SerializeField] protected GameObject buttonControls;
    [SerializeField] protected GameObject gamepadControls;
    [SerializeField] protected Button closeButton;

    [SerializeField] protected Image submitIcon;
    [SerializeField] protected Image cancelIcon;

    protected override void OnEnable()
    {
        base.OnEnable();
        container.OnItemClickAction += OnItemClickAction;
        container.OnItemDoubleClickAction += OnItemDoubleClickAction;
        // Submit fires through Rewired only on the frame the button is first pressed, so holding
        // it starts the level once.
        InputManager.Instance.player.AddInputEventDelegate(Submit, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "Submit");
        InputManager.GamepadControlEnabled += UpdateIconsState;
        InputManager.GamepadControlDisabled += UpdateIconsState;
        UpdateIconsState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        container.OnItemClickAction -= OnItemClickAction;
        container.OnItemDoubleClickAction -= OnItemDoubleClickAction;
        // The container handlers are always removed, but the input handlers only while an input
        // manager instance exists.
        if (InputManager.DoesInstanceExist())
        {
            InputManager.Instance.player.RemoveInputEventDelegate(Submit);
            InputManager.GamepadControlEnabled -= UpdateIconsState;
            InputManager.GamepadControlDisabled -= UpdateIconsState;
        }
    }

    private void UpdateIconsState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);

            List<Image> images = new List<Image>()
            {
                submitIcon, cancelIcon
            };

            GamepadUtilities.UpdateButtons(images, new List<string>()
            {
                "Submit", "Cancel"
            });
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }
    }

    public override void Open()
    {
        base.Open();
        // Clearing first keeps repeated opens from stacking duplicate entries.
        container.Clear();
        foreach (var item in StreamingAssetManager.Instance.GetSettings<GlobalSettings>().locations)
        {
            LocationSettings data = Database<LocationSettings>.GetInstance().GetItem(item);
            container.CreateItem(data, itemPrefab);
        }
        // Selecting the first entry's Toggle sends OnSelect to that item, which marks its location
        // in the container right away.
        container.items[0].GetGameObject().GetComponent<Toggle>().Select();
    }

    private void OnItemDoubleClickAction(object obj)
    {   
        // The selection is stored first because OnStartClicked reads it.
        OnItemClickAction(obj);
        OnStartClicked();
    }

    private void OnItemClickAction(object obj)
    {
        selectedLocationSettings = obj as LocationSettings;
        descriptionLabel.text = selectedLocationSettings.descKey.Localize();
    }

    void Submit(Rewired.InputActionEventData data)
    {
        OnStartClicked();
    }

    public void OnStartClicked()
    {
        Debug.Log("Selected: " + selectedLocationSettings.key);
        MainMenuScreen.LoadLevel(selectedLocationSettings.key);
        UIManager.Instance.CloseActiveWindow();
    }
}
