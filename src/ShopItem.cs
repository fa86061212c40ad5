/*
 * Base for one selectable shop grid entry. Setup stores the backing color, the Button, the owning
 * container and the data cast to T, which is null for another type. Selection events from
 * keyboard, gamepad or pointer call the container's MarkItemClicked, and a pointer click with a
 * click count of 2 calls ItemDoubleClicked. ToggleSelection flips the highlight, and UpdateState
 * is an empty virtual hook.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShopItem<T> : MonoBehaviour, IUIContainerItem, ISelectHandler, IPointerClickHandler where T : class
{
    [SerializeField] protected Image back;
    [SerializeField] protected Image view;
    [SerializeField] private GameObject selection;

    protected Color baseColor;

    protected Button button;

    protected float lastClickTime = 0f;
    protected bool isSelected = false;

    protected IUIContainer container;

    protected T itemData;

    public T GetData()
    {
        return itemData;
    }

    public virtual void Setup(object data, IUIContainer c)
    {
        baseColor = back.color;
        button = GetComponent<Button>();
        container = c;

        itemData = data as T;
    }

    public virtual void UpdateState()
    {
        
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void ToggleSelection()
    {
        isSelected = !isSelected;

        selection.SetActive(isSelected);
    }

    public void OnSelect(BaseEventData eventData)
    {
        container.MarkItemClicked(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.clickCount == 2)
        {
            container.ItemDoubleClicked(this);
        }
    }
}
