/*
 * Base class for navigation bar markers. Start copies the bar and city widths from NavigationBar
 * and sets xOffset to half the bar width, which subclasses subtract to position markers from the
 * bar's centre.
 */
using UnityEngine;
using UnityEngine.UI;


public class NavigationBarView : MonoBehaviour
{
    [SerializeField]
    protected float yOffset = 5;
    protected float xOffset = 0;
    protected float navBarWidth;
    protected float cityWidth;

    protected virtual void Start()
    {
        navBarWidth = SingletonMonoBehaviour<NavigationBar>.Instance.GetNavBarWidth();
        cityWidth = SingletonMonoBehaviour<NavigationBar>.Instance.GetCityWidth();
        xOffset = navBarWidth / 2;
    }
}
