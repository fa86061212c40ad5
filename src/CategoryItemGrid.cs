/*
 * Container item that shows a localized heading for a category and exposes its own nested
 * container, so the caller can fill that inner grid with the category's items.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class CategoryItemGrid : MonoBehaviour, IUIContainerItem
{
    [SerializeField] private Text title;
    [SerializeField] private BaseContainer container;

    public BaseContainer GetContainer()
    {
        return container;
    }

    public void Setup(object itemData, IUIContainer container)
    {
        // The item data must be a string key; any other type becomes null before Localize is
        // called.
        title.text = (itemData as string).Localize();
    }

    public void UpdateState()
    {
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
