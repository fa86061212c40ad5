/*
 * One row of the custom dropdown. It shows an option's text and sprite, and reports clicks to its
 * owning container. CustomDropdown then turns the clicked item back into an option index by its
 * position in the container.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomDropdownItem : MonoBehaviour, IUIContainerItem, ISelectHandler
{
    [SerializeField] private Image image;
    [SerializeField] private Text text;
    private IUIContainer container;
    private Dropdown.OptionData data;

    public void OnSelect(BaseEventData eventData)
    {
    }

    public void OnClick()
    {
        UpdateState();
        // The label is refreshed before the item passes itself to the container, whose handler
        // works from this item reference.
        container.MarkItemClicked(this);
    }

    /// <summary>
    /// This must run before UpdateState or OnClick, because both read data and container.
    /// </summary>
    public void Setup(object itemData, IUIContainer c)
    {
        data = itemData as Dropdown.OptionData;
        container = c;
        UpdateState();
    }

    public void UpdateState()
    {
        if (text != null)
        {
            text.text = data.text;
        }

        if (image != null)
        {
            image.sprite = data.image;
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
