using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// When an item is selected with a gamepad, this scrolls its parent ScrollRect just enough to show
/// the item plus padding, snapping to the ends when close.
/// </summary>
public class ScrollToSelectedItem : MonoBehaviour, ISelectHandler {

	private RectTransform rect;
	private Canvas canvas;
	private float h; // height of header text.

	// Data that we need to 'cache' so that we operate on the updated versions of them.
	private ScrollRect scroll;
	private float hContent; // current height of all content.
	private float hScroll; // current height of scroll container (client view area).
	private float hDelta; // how many hidden pixels we have. (hContent - hScroll).

    [SerializeField]
    [Tooltip("How many pixels in the top or bottom of the scroll area will be snapped when scrolling to this item.")]
    private float SnapPixels = 50;
    [SerializeField]
    [Tooltip("How many pixels around this item sould also be visible when selected.")]
    private float TopPadding = 10;
    [SerializeField]
    [Tooltip("How many pixels around this item sould also be visible when selected.")]
    private float BottomPadding = 10;

    /// <summary>
    /// Scroll measurements are cached. They are refreshed on the first scroll after each enable, so
    /// content size changes while enabled are not picked up.
    /// </summary>
    private bool dataNeedsUpdate = true;

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        if (SingletonMonoBehaviour<InputManager>.DoesInstanceExist() && InputManager.IsGamepadPresent)
        {
            ScrollToThis();
        }
    }

	void Start() 
    {
		rect = GetComponent<RectTransform>();
		canvas = GetComponentInParent<Canvas>();
	}

    void OnEnable()
    {
        dataNeedsUpdate = true;
    }

    void ScrollToThis()
    {
        UpdateScrollData();

        if (scroll == null || rect == null) return;

        // Content no smaller than the view has nothing to scroll, and this also avoids dividing by
        // hDelta.
        if (hDelta <= 0) return; // Can't scroll.

        h = rect.rect.height;

        // Get Y position relative to content container.
        float y = GetYRelativeToContent();

        if (!IsInView(y - TopPadding))
        { // Scroll up.
            float target = y - TopPadding;
            // Normalized position 1 is the top. With hDelta 400 and target 100, the value is 1 -
            // 0.25 = 0.75.
            float targetV = Mathf.Clamp01(1 - (target / hDelta));

            // Snap to 100% when close to it.
            targetV = SnapScrollToTop(targetV, hDelta);

            // Apply value to scroll.
            scroll.verticalNormalizedPosition = targetV;

            return;
        }

        if (!IsInView(y + h + BottomPadding))
        { // Scroll down.
            // This is the distance from the item's padded bottom to the content's bottom. With
            // hContent 1000, y + h + pad 900 and hDelta 400, the value is 100 / 400 = 0.25.
            float target = (hContent - (y + h + BottomPadding));
            float targetV = Mathf.Clamp01(target / hDelta);

            // Snap to 0% when close to it.
            targetV = SnapScrollToBottom(targetV, hDelta);

            // Apply value to scroll.
            scroll.verticalNormalizedPosition = targetV;

            return;
        }
    }

    private void UpdateScrollData()
    {
        if (!dataNeedsUpdate) return;
        dataNeedsUpdate = false;

        // Get closest scroll rect component. Our direct parent if the prefab is implemented correctly.
        scroll = transform.GetComponentInParent<ScrollRect>();

        // If we don't have a scroll rect, we don't continue.
        if (scroll == null) return;

        hContent = scroll.content.rect.height;
        hScroll  = scroll.GetComponent<RectTransform>().rect.height;

        // How many pixels our content can scroll.
        hDelta = hContent - hScroll;
    }

    float SnapScrollToTop(float v, float hDelta)
    {
        // With 50 snap pixels and hDelta 400, any value above 0.875 snaps to 1.
        float snapV = SnapPixels / hDelta;

        if (v > 1 - snapV)
            v = 1;

        return v;
    }

    float SnapScrollToBottom(float v, float hDelta)
    {
        float snapV = SnapPixels / hDelta;

        if (v < snapV)
            v = 0;

        return v;
    }

    float GetYRelativeToContent()
    {
        Vector3 myPos = transform.position;
        Vector3 contentPos = scroll.content.transform.position;

        // World diff between our item and the content container.
        float diffY = contentPos.y - myPos.y;

        // Convert to pixels.
        diffY /= canvas.scaleFactor;

        // This assumes the item's pivot is centred, so subtracting half the height gives its top
        // edge.
        return diffY - (h * 0.5f);
    }

    bool IsInView(float y)
    {
        float scrollY = scroll.verticalNormalizedPosition;

        // How many hidden pixels on top.
        float t = (1 - scrollY) * (hContent - hScroll);
        // How many hidden pixels on bottom.
        float b = hContent - hScroll - t;

        // A little slack to work with floats in Unity.
        float slack = 1.0f;

        return (y >= (t - slack) && y < (hContent - b + slack));
    }
}
