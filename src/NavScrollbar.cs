/*
 * A scrollbar that also applies a drag update on pointer down, so a press sets the value from the
 * pointer position at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class NavScrollbar : Scrollbar
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        OnDrag(eventData);       
    }
}
