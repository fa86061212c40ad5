/*
 * Represents one product row in a sell-priority list. It holds the row's position number and a
 * sell on/off flag, and shows the flag by dimming the icon to half alpha. The owning window
 * changes sortingIndex first and then calls MoveUp to move the row to that sibling position.
 */
using UnityEngine;
using UnityEngine.UI;

public class SellRoomPriorityItem : MonoBehaviour
{
    [SerializeField]
    private int productType;
    [SerializeField]
    private int sortingIndex;
    [SerializeField]
    private Image productIcon;

    private bool sellAllowed;
    private bool SellAllowed
    {
        get { return sellAllowed; }
        set
        {
            sellAllowed = value;
            productIcon.color = sellAllowed ? Color.white : new Color(1, 1, 1, 0.5f);
        }
    }

    public void Setup(int sortingIndex, bool sellAllowed)
    {
        SetSorting(sortingIndex);
        SellAllowed = sellAllowed;
    }

    public void SetSorting(int sortingIndex)
    {
        this.sortingIndex = sortingIndex;
    }

    public bool ToggleSell()
    {
        SellAllowed = !SellAllowed;
        return SellAllowed;
    }

    public bool MoveUp()
    {
        // The top row returns false without moving; any other row jumps to sortingIndex, which the
        // caller must already have lowered.
        if (transform.GetSiblingIndex() > 0)
            transform.SetSiblingIndex(sortingIndex);
        else
            return false;
        return true;
    }

    public int GetSortingIndex()
    {
        return sortingIndex;
    }
}
