/*
 * Moves a truck marker along the navigation bar each frame to match its truck's local x, and shows
 * an arrow when highlighted. Start reads the leftmost and rightmost building x positions, and
 * Setup reads the selector width. Update remaps between those positions and destroys the marker
 * once the truck view is gone.
 */
using UnityEngine;
using UnityEngine.UI;


public class NavigationBarTruckView : NavigationBarView
{
    public Image truckImage;
    public GameObject highlightArrow;
    private TruckView truckView;
    private RectTransform rectTrans;
    private float selWidth;

    //Left  & Right builds pos;
    private float l;
    private float r;

    protected override void Start()
    {
        base.Start();

        l = Location.Instance.layout.GetMostLeftBuildingPos().x;
        r = Location.Instance.layout.GetMostRightBuildingPos().x;
    }

    public void Setup (TruckView truckView)
    {
        this.truckView = truckView;
        rectTrans = GetComponent<RectTransform>();
        selWidth = SingletonMonoBehaviour<NavigationBar>.Instance.GetSelectorWidth();
    }
    
    private void Update()
    {
        if (truckView == null)
        {
            Destroy(gameObject);
            return;
        }

        rectTrans.anchoredPosition = CalcNavBarPosition(truckView.transform.localPosition);
        
    }

	private Vector2 CalcNavBarPosition(Vector3 localPosition)
	{
        // The leftmost building maps half a selector in from the left edge, and the rightmost half
        // a selector in from the right: with a bar of 312 and a selector of 40, l maps to 20 and r
        // to 292.
        float x = MathExtensions.Remap(localPosition.x, l, r, selWidth / 2, navBarWidth - selWidth / 2);

        return new Vector2(x - xOffset, yOffset);
    }

    public void SetHighlight(bool state)
    {
        highlightArrow.SetActive(state);
    }
}
