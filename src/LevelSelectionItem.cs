/*
 * One location entry in the level list. It keeps the location settings and container given to
 * Setup and turns selection and clicks into container callbacks: a mark for choosing the location,
 * a double click for starting it.
 */
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Item that represents particular location in <see cref="LevelSelectionWindow"/>. Provides event about being clicked
/// to container that will be respond on this event.
/// </summary>
public class LevelSelectionItem : MonoBehaviour, IUIContainerItem, ISelectHandler
{
    private const float doubleClickTimeout = 0.5f;
    /// <summary>
    /// Updated only on a click that is not treated as a double click.
    /// </summary>
    private float lastClickTime;

    [SerializeField]
    private Image back = default;

    [SerializeField]
    private Text label = default;

    [SerializeField]
    private Color completedColor = default;

    [SerializeField]
	private Toggle toggleComponent = default;

    [SerializeField]
    private GameObject completeSign = default;

    private LocationSettings data;
    private IUIContainer container;

    public void OnSelect(BaseEventData eventData)
    {
        container.MarkItemClicked(data);
    }

    public void OnClick()
    {
        MusicController.Instance.PlayOnButtonClickSound();
        // Real time is used, so the 0.5 s window holds even when game time is scaled. A click at
        // 10.0 records 10.0, and a click at 10.3 counts as a double click; because the time isn't
        // updated then, a click at 10.45 does too.
        if (Time.realtimeSinceStartup - lastClickTime < doubleClickTimeout)
        {
            container.ItemDoubleClicked(data);
        }
        else
        {
            // With a gamepad a single press already goes to the double-click path.
            if (InputManager.IsGamepadPresent)
            {
                container.ItemDoubleClicked(data);
            }
            else
            {
                container.MarkItemClicked(data);
            }
			lastClickTime = Time.realtimeSinceStartup;
        }
    }

    public void DoubleClick()
	{
		container.ItemDoubleClicked(data);
	}

    public void Setup(object itemData, IUIContainer c)
    {
        data = itemData as LocationSettings;
        container = c;
        UpdateState();
    }

    public void UpdateState()
    {
        label.text = data.nameKey.Localize();
        // HasKey is checked first, so the saved flag is only read when it exists; the sign shows
        // only for a stored true.
        completeSign.SetActive(StreamedSaves.HasKey(data.key) && StreamedSaves.Get<bool>(data.key));
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }


}
