using UnityEngine;

/// <summary>
/// A marker that tracks a truck's world x across the bar.
/// </summary>
public class NavigationBarOffenderView : NavigationBarView
{
    private TruckView offenderTruckView;
    private RectTransform rectTrans;

    public void Setup(TruckView offenderTruckView)
    {
        this.offenderTruckView = offenderTruckView;
        this.rectTrans = GetComponent<RectTransform>();
    }

    private void Update()
    {
        rectTrans.anchoredPosition = CalcNavBarPosition(offenderTruckView.transform.position);
    }

    private Vector2 CalcNavBarPosition(Vector3 globalPosition)
    {
        // Maps world x, with 1.4 units of slack each side of the city, onto 0..navBarWidth.
        // Subtracting xOffset then recentres it for a mid-anchored rect.
        float x = MathExtensions.Remap(offenderTruckView.transform.position.x, -1.4f, cityWidth + 1.4f, 0, navBarWidth);
        return new Vector2(x - xOffset, yOffset);
    }
}
