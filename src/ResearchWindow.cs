/*
 * Runs the research screen. It builds a fixed list of research items, keeps one as the current
 * item, and turns Start, Cancel, Apply and Revert input into calls on ProductManager and the
 * wallet. Each action then refreshes the items and sets their state, and the visible action icons
 * also decide what a gamepad Submit or Option2 press does. The control layout switches between
 * mouse buttons and gamepad prompts when the gamepad events fire, and is hidden behind a warning
 * when there is no research room. The selection that was active when the window opened is handed
 * back on Close.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using Torretix.UI;

public class ResearchWindow : BlockInteractionWindow
{
    [SerializeField]
    private ResearchItem researchItemPrefab;
    [SerializeField]
    private GameObject researchWarningPanel;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private GameObject buttonControls;
    [SerializeField]
    private GameObject gamepadControls;
    [SerializeField]
    private CanvasGroup[] gamepadUniquies;

    [SerializeField]
    private GameObject closeButton;
    [SerializeField]
    private Image closeGamepadIcon;
    [SerializeField]
    private Image closeGamepadIcon2;
    [SerializeField]
    private GameObject gamepadCloseButton2;

    [Header("Buttons")]
    [SerializeField]
    private GameObject startResearchButton;
    [SerializeField]
    private GameObject cancelResearchButton;
    [SerializeField]
    private GameObject applyResearchButton;
    [SerializeField]
    private GameObject revertResearchButton;

    [Header("Icons")]
    [SerializeField]
    private GameObject startResearchIcon;
    [SerializeField]
    private GameObject cancelResearchIcon;
    [SerializeField]
    private GameObject applyResearchIcon;
    [SerializeField]
    private GameObject revertResearchIcon;

    [SerializeField]
    private CanvasGroup startResearchGroup;

    [SerializeField]
    private Text startResearchButtonText;
    [SerializeField]
    private Text startResearchGamepadText;

    /// <summary>
    /// Last item passed to SetSelected. While it is null, Start, Cancel, Apply and Revert do
    /// nothing.
    /// </summary>
    private ResearchItem currentResearchItem;
    private List<ResearchItem> researchItems;

    /// <summary>
    /// Selection that was active when the window was enabled, restored by Close.
    /// </summary>
    private GameObject oldSelection;

    /// <summary>
    /// Set only through SetStartResearchAvailable; StartResearch refuses to spend money while it is
    /// false.
    /// </summary>
    private bool startResearchAvailable;

    private void Awake()
    {
        researchItems = new List<ResearchItem>();
        // Four items are created, set up with the values 1 to 4 and kept in creation order;
        // researchItems[0] is the default selection in UpdateCurrentItem.
        for (int i = 1; i < 5; i++)
        {
            ResearchItem newItem = Object.Instantiate(researchItemPrefab);
            newItem.Setup(i);
            newItem.transform.SetParent(container, false);
            researchItems.Add(newItem);
        }
    }

    public override void Close()
    {
        // Focus goes back only to an object without an ISelectable component; otherwise the
        // earlier selection is left alone.
        if (oldSelection != null && oldSelection.GetComponent<ISelectable>() == null)
        {
            InputManager.Select(oldSelection);
        }

        base.Close();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Register for gamepad enable/disable events
        oldSelection = EventSystem.current.currentSelectedGameObject;
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        UpdateButtonIconState();

        // Runs after oldSelection was read, because it moves the selection to the current or first
        // item.
        UpdateCurrentItem();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Unsubscribing is skipped when no InputManager instance exists.
        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist())
        {
            // Unregister for gamepad enable/disable events
            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }

    private void Update()
    {
        if (InputManager.Input.GetButtonDown("Submit"))
        {
            // The active icon decides what Submit does: Start wins when both the Start and Apply
            // icons are shown.
            if (startResearchIcon.activeSelf)
                StartResearch();
            else if (applyResearchIcon.activeSelf)
                ApplyResearch();
        }

        // Option2 cancels when the Cancel icon is active, and otherwise reverts if the Revert icon
        // is active.
        if (InputManager.Input.GetButtonDown("Option2"))
        {
            if (cancelResearchIcon.activeSelf)
                CancelResearch();
            else if (revertResearchIcon.activeSelf)
                RevertLastResearch();
        }
    }

    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);
            closeButton.gameObject.SetActive(false);
            gamepadCloseButton2.SetActive(true);
            
                // Images and action names are paired by position: both close icons map to Cancel,
                // Start and Apply to Submit, and Cancel and Revert to Option2. The two lists must
                // keep the same length and order.
                List<Image> images = new List<Image>() { closeGamepadIcon, closeGamepadIcon2, startResearchIcon.GetComponentInChildren<Image>(), applyResearchIcon.GetComponentInChildren<Image>(),
                                                         cancelResearchIcon.GetComponentInChildren<Image>(), revertResearchIcon.GetComponentInChildren<Image>() };
                List<string> actionMaps = new List<string>() { "Cancel", "Cancel", "Submit", "Submit", "Option2", "Option2" };

                GamepadUtilities.UpdateButtons(images, actionMaps);
        }
        else
        {
            gamepadCloseButton2.SetActive(false);
            closeButton.gameObject.SetActive(true);
            buttonControls.SetActive(true);
            gamepadControls.SetActive(false);
        }

        // Without a research room, both control sets are hidden after the branch above, whatever
        // input device is in use.
        if (!ProductManager.Instance.HasResearchRoom())
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(false);
        }

        researchWarningPanel.SetActive(!ProductManager.Instance.HasResearchRoom());
    }

    public void SetStartResearchState(bool state)
    {
        startResearchButton.SetActive(state);
        startResearchIcon.SetActive(state);
    }

    public void SetStartResearchAvailable(bool state)
    {
        startResearchAvailable = state;

        if (state)
        {
            // Only the alpha of the database colour is used for the gamepad group, while the mouse
            // button takes the full colour.
            startResearchGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem("gamepad_normal").color.a;
            startResearchButton.GetComponent<Image>().color = Database<KeyColorPair>.GetInstance().GetItem("button_normal").color;
        }
        else
        {
            startResearchGroup.alpha = (float)Database<KeyColorPair>.GetInstance().GetItem("gamepad_unavailable").color.a;
            startResearchButton.GetComponent<Image>().color = Database<KeyColorPair>.GetInstance().GetItem("button_unavailable").color;
        }
    }

    public void SetApplyResearchState(bool state)
    {
        applyResearchButton.SetActive(state);
        applyResearchIcon.SetActive(state);
    }

    public void SetCancelResearchState(bool state)
    {
        cancelResearchButton.SetActive(state);
        cancelResearchIcon.SetActive(state);
    }

    public void SetRevertResearchState(bool state)
    {
        revertResearchButton.SetActive(state);
        revertResearchIcon.SetActive(state);
    }

    public void UpdateCurrentItem()
    {
        foreach (ResearchItem item in researchItems)
            item.UpdateState();

        if (currentResearchItem != null)
        {
            currentResearchItem.UpdateState();
            InputManager.Select(currentResearchItem.gameObject);
        }
        else
        {
            InputManager.Select(researchItems[0].gameObject);
        }
    }

    public void SetSelected(ResearchItem item)
    {
        if (item != null)
        {
            item.SetSelection(true);
            SetStartResearchText(item);
        }

        // The new item is highlighted first. The old one is cleared only when it is a different
        // item, so selecting the same item again keeps its highlight.
        if (currentResearchItem != null && currentResearchItem != item)
            currentResearchItem.SetSelection(false);

        // Passing null removes the previous item's highlight and leaves no current item.
        currentResearchItem = item;
    }

    public void StartResearch()
    {
        if (!startResearchAvailable)
        {
            SingletonMonoBehaviour<InfoMessage>.Instance.Show("nt_not_enough_money".Localize());

            var t = SingletonMonoBehaviour<UIManager>.Instance.moneyLabel;
            // A running punch on the money label is killed and its scale reset, so fast repeated
            // presses do not stack scale offsets.
            if (DOTween.IsTweening(t))
            {
                DOTween.Kill(t);
                t.localScale = Vector3.one;
            }
            t.DOPunchScale(Vector3.one * 0.1f, 0.5f, 0, 0f).SetUpdate(true);

            return;
        }

        if (currentResearchItem == null)
            return;

        // The cost comes from the next research step for this item's type and is charged as a
        // negative transaction; research starts only if the wallet accepts it.
        int price = ProductManager.Instance.GetNextResearch(currentResearchItem.type).researchCost;
        if (Wallet.Instance.TryProcessTransaction(-price, false, true))
        {
            ProductManager.Instance.StartResearch(currentResearchItem.type);
        }

        currentResearchItem.UpdateState();

        // Every other item gets SetState(false), while Cancel and Apply pass true to all items
        // again.
        foreach (var i in researchItems)
        {
            if (i != currentResearchItem)
                i.SetState(false);
        }
    }

    public void SetStartResearchText(ResearchItem item)
    {
        if (item != null)
        {
            if (ProductManager.Instance.CanBeResearched(item.type))
            {
                int price = ProductManager.Instance.GetNextResearch(item.type).researchCost;
                string s = "ui_start_research".Localize()+" $"+price;
                startResearchButtonText.text = s;
                startResearchGamepadText.text = s;
            }
            else
            {
                // When the type cannot be researched, the button is dimmed and its text is left as
                // it was.
                SetStartResearchAvailable(false);
            }
        }
    }

    public void CancelResearch()
    {
        if (currentResearchItem == null)
            return;

        ProductManager.Instance.CancelResearch();

        currentResearchItem.UpdateState();
        SetStartResearchText(currentResearchItem);

        foreach (ResearchItem item in researchItems)
            item.SetState(true);

        AudioController.Play("Selection negative");
    }

    public void ApplyResearch()
    {
        if (currentResearchItem == null)
            return;

        ProductManager.Instance.ApplyResearch();

        currentResearchItem.UpdateState();
        SetStartResearchText(currentResearchItem);

        foreach (ResearchItem item in researchItems)
            item.SetState(true);

        AudioController.Play("Confirmation");
    }

    public void RevertLastResearch()
    {
        if (currentResearchItem == null)
            return;

        ProductManager.Instance.RevertResearch(currentResearchItem.type);

        currentResearchItem.UpdateState();

        // Revert leaves only the current item with SetState(true).
        foreach (ResearchItem item in researchItems)
            item.SetState(item == currentResearchItem);

        AudioController.Play("Selection");
    }
}
