using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Wheel scrolling animates over 1 / scrollSpeed seconds, moving half the content per notch.
/// </summary>
public class SmoothScroll : MonoBehaviour, IScrollHandler
{

    const float scrollSpeed = 5;

    ScrollRect scroll;

    float startV;
    float targetV;

    float time; // remaining time.

    /// <summary>
	/// (read only) True when we are scrolling.
	/// </summary>
    public bool IsScrolling
    {
        get { return time > 0; }
    }

    // Use this for initialization
    void Awake()
    {
        scroll = GetComponent<ScrollRect>();
    }

    public void ScrollTo(float newV)
    {
        Debug.Log("Scroll to " + newV);

        startV = scroll.verticalNormalizedPosition;
        targetV = newV;
        // time counts down from 1 to 0, so the lerp factor is 1 - time.
        time = 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (time <= 0) return;

        time -= Time.deltaTime * scrollSpeed;

        if (time <= 0)
        {
            // We are done scrolling.
            scroll.verticalNormalizedPosition = targetV;
        }
        else
        {
            // We are still scrolling.
            scroll.verticalNormalizedPosition = Mathf.Lerp(startV, targetV, 1 - time);
        }

    }

    void IScrollHandler.OnScroll(PointerEventData eventData)
    {
        float v = scroll.verticalNormalizedPosition;

        // Adjust V according to scroll delta.
        if (eventData.scrollDelta.y > 0)
            v += 0.5f;
        else
            v -= 0.5f;

        // Clamp V between 0 and 1.
        v = Mathf.Clamp01(v);

        // Apply new value.
        ScrollTo(v);
    }
}
