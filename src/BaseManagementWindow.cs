/*
 * Drives a sortable list window over items of type T. A subclass fills sortingDelegates and
 * sortingButtons with the same tag keys in Awake and hands the buttons to SetSortingButtons.
 * SetupView then stores the data and re-sorts it by lastSort. Each Sort call reorders cachedData
 * through SortBy, which also marks the active column button and keeps or flips the direction, and
 * UpdateListView then destroys and rebuilds one prefab row per entry. Gamepad shoulder buttons
 * step through the sort buttons, and the control icons switch layout whenever InputManager reports
 * a gamepad change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseManagementWindow<T> : BlockInteractionWindow
{
    #region Editor Fields

    /// <summary>
    /// Tag of the current sort. SetupView starts from it, and it must be a key in both
    /// dictionaries, because SortBy indexes them with it.
    /// </summary>
    [SerializeField] protected string lastSort;
    [SerializeField] protected GameObject container;
    [SerializeField] protected GameObject itemPrefab;
    [SerializeField] protected GameObject emptyMessagePrefab;

    [SerializeField] private GameObject buttonControls;
    [SerializeField] private GameObject gamepadControls;
    /// <summary>
    /// Canvas groups that are dimmed when the list is empty and restored when it has rows.
    /// </summary>
    [SerializeField] private CanvasGroup[] gamepadUniquies;
    [SerializeField] private GameObject closeButton;
    [SerializeField] private Image closeGamepadIcon;
    [SerializeField] private Image leftButtonGamepadIcon;
    [SerializeField] private Image rightButtonGamepadIcon;

    #endregion

    #region Fields

    protected BaseManagementItem<T> currSelectedItem;
    /// <summary>
    /// Keyed by sort tag, each delegate returns the value an entry is ordered by; subclasses fill
    /// it in Awake with the same keys as sortingButtons.
    /// </summary>
    protected Dictionary<string, Func<T, object>> sortingDelegates;
    protected Dictionary<string, Button> sortingButtons;

    private Button[] _sortingButtons;
    protected IEnumerable<T> cachedData;
    /// <summary>
    /// Close sets this so the next SortBy on the same tag keeps the previous direction instead of
    /// flipping it; SortBy clears it again.
    /// </summary>
    private bool windowJustOpened;
    protected List<BaseManagementItem<T>> itemsList;

    private GameObject emptyMessageInstance;
    /// <summary>
    /// True after an ascending sort (arrow turned 180 degrees), false after a descending one.
    /// </summary>
    private bool lastSortStraight;
    private int currSortingTagIndex;
    private ScrollRect scrollRect;
    private GameObject oldSelection;

    #endregion

    #region MonoBehaviours

    protected virtual void Awake()
    {
        scrollRect = GetComponentInChildren<ScrollRect>();
        itemsList = new List<BaseManagementItem<T>>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Both events use the same handler, so connecting or disconnecting a gamepad refreshes the
        // icon layout; OnDisable removes the handlers.
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist())
        {
            InputManager.GamepadControlEnabled -= UpdateButtonIconState;
            InputManager.GamepadControlDisabled -= UpdateButtonIconState;
        }
    }

    protected virtual void Update()
    {
        if (InputManager.Input.GetButtonDown("ToLeftBuilding"))
            SortByPreviousTag();
        if (InputManager.Input.GetButtonDown("ToRightBuilding"))
            SortByNextTag();
    }

    #endregion

    #region Methods

    public virtual void SetupView(IEnumerable<T> data)
    {
        cachedData = data;
        Sort(lastSort);
    }

    public virtual void Sort(string sortTag)
    {
        // SortBy returns a new list, so cachedData is replaced rather than reordered in place.
        cachedData = SortBy(sortTag, cachedData, sortingDelegates, sortingButtons);
        UpdateListView();
    }

    #endregion

    #region Selection & Sorting & GamepadIcons

    public virtual void SetSelection(BaseManagementItem<T> item)
    {
        Debug.Log("SetSelection base");
        // The new item is marked before the old one is cleared, so reselecting the same item
        // leaves it marked.
        if (item != null)
        {
            item.SetSelection(true);
        }

        if (currSelectedItem != null && currSelectedItem != item)
            currSelectedItem.SetSelection(false);

        currSelectedItem = item;
    }

    public override void Open()
    {
        // Remembers the event system's selection before opening so Close can hand focus back.
        oldSelection = EventSystem.current.currentSelectedGameObject;
        base.Open();
    }

    public override void Close()
    {
        // Focus goes back only to objects without an ISelectable component.
        if (oldSelection != null && oldSelection.GetComponent<ISelectable>() == null)
        {
            InputManager.Select(oldSelection);
        }
        
        // When the window reopens, the last sort direction is applied again instead of toggled.
        windowJustOpened = true;
        base.Close();
    }

    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            buttonControls.SetActive(false);
            gamepadControls.SetActive(true);

            closeButton.gameObject.SetActive(false);
            leftButtonGamepadIcon.gameObject.SetActive(true);
            rightButtonGamepadIcon.gameObject.SetActive(true);
            var iconList = new List<Image>
                {closeGamepadIcon, leftButtonGamepadIcon, rightButtonGamepadIcon};
            // Icons and action names pair up by position: close, left, right.
            GamepadUtilities.UpdateButtons(iconList, new List<string>
            {
                "Cancel",
                "ToLeftBuilding",
                "ToRightBuilding"
            });
        }
        else
        {
            closeButton.gameObject.SetActive(true);
            // Mouse sort controls appear only when there is at least one row.
            buttonControls.SetActive(itemsList.Count > 0);

            leftButtonGamepadIcon.gameObject.SetActive(false);
            rightButtonGamepadIcon.gameObject.SetActive(false);

            gamepadControls.SetActive(false);
        }
    }

    #endregion

    #region Helpers

    protected virtual void UpdateListView()
    {
        // Every sort rebuilds the list from scratch: old rows are destroyed, then new ones are
        // created in cachedData order.
        RemoveAllWindowItems();
        Populate(cachedData);
        // A normalized position of 1 is the top, so the first sorted row is visible.
        scrollRect.verticalNormalizedPosition = 1.0f;
        foreach (var item in itemsList)
        {
            // SortBy has already updated lastSort, so each row highlights the column just sorted.
            item.Highlight(lastSort);
        }

        if (itemsList.Count > 0)
        {
            InputManager.Select(itemsList[0].gameObject);
            foreach (var canvasGroup in gamepadUniquies)
                canvasGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem("gamepad_normal").Alpha;
            UpdateButtonIconState();
        }
        else
        {
            foreach (var canvasGroup in gamepadUniquies)
                canvasGroup.alpha = Database<KeyColorPair>.GetInstance().GetItem("gamepad_unavailable").Alpha;
            buttonControls.SetActive(false);
        }
    }

    protected void SetSortingButtons(IEnumerable<Button> buttons)
    {
        _sortingButtons = buttons.ToArray();
    }

    private void RemoveAllWindowItems()
    {
        // Rows leave the list at once, while Destroy removes their objects at the end of the
        // frame.
        while (itemsList.Count != 0)
        {
            Destroy(itemsList[0].gameObject);
            itemsList.RemoveAt(0);
        }

        if (emptyMessageInstance != null)
            Destroy(emptyMessageInstance);
    }

    private void Populate(IEnumerable<T> data)
    {
        foreach (var itemData in data)
        {
            BaseManagementItem<T> item =
                Instantiate(itemPrefab).GetComponent<BaseManagementItem<T>>();
            item.Setup(itemData);
            item.transform.SetParent(container.transform, false);
            itemsList.Add(item);
        }

        if (itemsList.Count == 0)
        {
            // The message is parented to the container's parent, so it sits beside the row
            // container rather than inside it.
            emptyMessageInstance = Instantiate(emptyMessagePrefab);
            emptyMessageInstance.transform.SetParent(container.transform.parent, false);
        }
    }
    
    /// <summary>
    /// Resets every sort button's look, marks the chosen one, orders a copy of sourceData by the
    /// tag's delegate and records the tag. A new tag always sorts descending. Repeating the current
    /// tag flips the direction, except right after Close, where the direction is kept. Example:
    /// sorting by energy after name gives descending; energy again gives ascending with the arrow
    /// at 180 degrees; after closing and reopening, SetupView sorts ascending again.
    /// </summary>
    private List<T> SortBy(string sortTag, IEnumerable<T> sourceData, Dictionary<string, Func<T, object>> sortDelegate, Dictionary<string, Button> buttons)
        {
            var data = new List<T>(sourceData);
            //clean from prev buttons
            foreach (var item in buttons.Values)
            {
                if (item.transform.childCount >= 1)
                {
                    item.transform.GetChild(1).gameObject.SetActive(false);
                    item.image.color =
                        Database<KeyColorPair>.GetInstance().GetItem("descback_normal").color;
                }
            }

            //determent and show new sorting type
            if (data.Count > 0 && buttons[sortTag].transform.childCount >= 1)
            {
                // The active highlight appears only when there is data to sort.
                buttons[sortTag].transform.GetChild(1).gameObject.SetActive(true);
                buttons[sortTag].image.color = Database<KeyColorPair>.GetInstance().GetItem("active_sorting").color;
            }
            
            if (buttons[sortTag].transform.childCount >= 1)
            {
                Transform img = buttons[sortTag].transform.GetChild(1);
                // Each branch writes the direction flag and the arrow rotation together so they
                // stay in step.
                if (sortTag != lastSort)
                {
                    data = sourceData.OrderByDescending(sortDelegate[sortTag]).ToList();
                    img.rotation =
                        Quaternion.Euler(0f, 0f, 0f);
                    lastSortStraight = false;
                }
                else if (windowJustOpened && lastSortStraight)
                {
                    data = sourceData.OrderBy(sortDelegate[sortTag]).ToList();
                    img.rotation =
                        Quaternion.Euler(0f, 0f, 180f);
                    lastSortStraight = true;
                    windowJustOpened = false;
                }
                else if(windowJustOpened && !lastSortStraight)
                {
                    data = sourceData.OrderByDescending(sortDelegate[sortTag]).ToList();
                    img.rotation =
                        Quaternion.Euler(0f, 0f, 0f);
                    lastSortStraight = false;
                    windowJustOpened = false;
                }
                else if(!windowJustOpened && lastSortStraight)
                {
                    data = sourceData.OrderByDescending(sortDelegate[sortTag]).ToList();
                    img.rotation =
                        Quaternion.Euler(0f, 0f, 0f);
                    lastSortStraight = false;
                }
                else if (!windowJustOpened && !lastSortStraight)
                {
                    //1 straight
                    data = sourceData.OrderBy(sortDelegate[sortTag]).ToList();
                    img.rotation =
                        Quaternion.Euler(0f, 0f, 180f);
                    lastSortStraight = true;
                }
            }
            
            
            //find new sorting index
            for (int i = 0; i < _sortingButtons.Length; i++)
            {
                // Moves the gamepad cycling position to this button, whether the sort came from a
                // click or from cycling.
                if (_sortingButtons[i] == buttons[sortTag])
                {
                    currSortingTagIndex = i;
                }
            }

            lastSort = sortTag;
            if (SingletonMonoBehaviour<MusicController>.DoesInstanceExist())
                SingletonMonoBehaviour<MusicController>.Instance.PlayOnButtonClickSound();
            // If the tag's button has no children, no branch runs and the copy keeps the source
            // order.
            return data;
        }

    private void SortByNextTag()
    {
        SetSorting(1);
    }

    private void SortByPreviousTag()
    {
        SetSorting(-1);
    }

    private void SetSorting(int delta)
    {
        // Wraps the index into range; for example, with 9 buttons, index 0 and delta -1 give (9 +
        // 0 - 1) % 9 = 8.
        currSortingTagIndex =
            Mathf.Abs(_sortingButtons.Length + currSortingTagIndex + delta) % _sortingButtons.Length;
        // Submits the button as if it were pressed, so its click handler runs just as it would for
        // a mouse click.
        _sortingButtons[currSortingTagIndex].OnSubmit(null);
    }

    #endregion
}
