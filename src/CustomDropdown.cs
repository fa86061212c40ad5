/*
 * A dropdown built from a serialized option list. Setup fills a container with one item per option
 * and shows the chosen option. Clicks on the container's items come back through the container's
 * click event, which is subscribed only while the component is enabled. A click updates the
 * selected index, shows that option, runs the caller's callback and toggles the option panel.
 */
using System;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

public class CustomDropdown : MonoBehaviour
{
    [SerializeField] private Image currentImage;
    [SerializeField] private Text currentText;
    [SerializeField] private GameObject optionsGO;
    [SerializeField] private GameObject itemGO;
    [SerializeField] private Dropdown.OptionData[] options;
    private Action OnSelectAction;
    [SerializeField] private BaseContainer container;
    /// <summary>
    /// Index into options of the option currently shown. UpdateState reads options[val], so it must
    /// stay within the array.
    /// </summary>
    private int val;

    private void OnEnable()
    {
        container.OnItemClickAction += OnItemClickAction;
    }
    private void OnDisable()
    {
        container.OnItemClickAction -= OnItemClickAction;
    }

    /// <summary>
    /// The value is applied before the items are created. This makes the current option visible
    /// right away. The callback is stored last and runs only on later clicks.
    /// </summary>
    public void Setup(int v, Action OnSelect)
    {
        val = v;
        UpdateState();
        foreach (var op in options)
        {
            container.CreateItem(op, itemGO);
        }
        OnSelectAction = OnSelect;
    }
    
    void UpdateState()
    {
        if (currentImage != null)
        {
            currentImage.sprite = options[val].image;
        }

        if (currentText != null)
        {
            currentText.text = options[val].text;
        }
    }

    void OnItemClickAction(object item)
    {
        // The clicked item's position in the container's list becomes the option index. This
        // matches only while items sit in the same order as options.
        val = container.items.IndexOf(item as IUIContainerItem);
        UpdateState();
        if (OnSelectAction != null)
        {
            OnSelectAction();
        }
        // Toggling rather than forcing the panel closed means a click hides the panel only because
        // the panel was open when the click happened.
        OnToggleDropdown();
    }
    
    public void OnToggleDropdown()
    {
        optionsGO.SetActive(!optionsGO.activeSelf);
    }

    public int GetValue()
    {
        return val;
    }
}
