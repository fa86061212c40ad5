/*
 * Generic base for shop windows. Awake finds the IUIContainer on containerObject and routes its
 * item click and double-click events into OnClick and OnDoubleClick. OnClick moves the highlight
 * to the clicked ShopItem, copies its data into selectedItemData and calls UpdateDescription,
 * which subclasses override like OnDoubleClick. Close clears the container and the selection, so
 * the next opening starts with nothing selected.
 */
using Torretix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow<T> : BlockInteractionWindow where T : class
{
    #region Content
    [Header("Content")]
    [SerializeField] protected Text itemName;
    [SerializeField] protected Text itemDescription;
    #endregion

    #region Gamepad common
    [Header("Gamepad common")]
    [SerializeField] protected GameObject gamepadControls;
    [SerializeField] protected CanvasGroup submitGamepadCanvasGroup;
    [SerializeField] protected Image submitGamepadIcon;
    [SerializeField] protected Text submitGamepadText;
    [SerializeField] protected Image closeGamepadIcon;
    [SerializeField] protected Text closeGamepadText;
    #endregion

    #region Buttons common
    [Header("Buttons common")]
    [SerializeField] protected GameObject buttonControls;
    [SerializeField] protected Button submitButton;
    [SerializeField] protected Text submitButtonText;
    [SerializeField] protected Button closeButton;
    #endregion

    #region Item & containers
    [Header("Item & containers")]
    [SerializeField] protected GameObject itemPrefab;
    [SerializeField] protected GameObject containerObject;
    [SerializeField] protected BaseContainer descContainer;

    protected IUIContainer container;
    #endregion

    protected ShopItem<T> selectedItem;
    protected T selectedItemData;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Subclasses that override this should call the base version, or the container events stay
    /// unbound.
    /// </summary>
    protected virtual void Init()
    {
        container = containerObject.GetComponent<IUIContainer>();
        container.OnItemClickAction += OnClick;
        container.OnItemDoubleClickAction += OnDoubleClick;
    }

    /// <summary>
    /// ToggleSelection flips state, so the old item is switched off before the new one is switched
    /// on. Clicking the same item twice leaves it highlighted. The clicked object must be a
    /// ShopItem&lt;T&gt;, or the cast yields null and the toggle throws.
    /// </summary>
    protected virtual void OnClick(object item)
    {
        if (selectedItem != null)
        {
            selectedItem.ToggleSelection();
        }

        selectedItem = item as ShopItem<T>;
        selectedItem.ToggleSelection();

        selectedItemData = selectedItem.GetData();

        AudioController.Play("Selection");

        UpdateDescription();
    }

    protected virtual void OnDoubleClick(object obj)
    {
    }
    
	protected virtual void UpdateDescription()
	{
	}

    public override void Close()
    {
        base.Close();
        // Clearing the container and nulling the selection stops a later OnClick from toggling an
        // item that no longer exists.
        container.Clear();

        selectedItem = null;
        selectedItemData = null;
    }
}
