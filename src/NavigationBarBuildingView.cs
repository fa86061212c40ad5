/*
 * Draws one building on the navigation bar as a grid of small cell images, with highlight and
 * alarm overlays. Setup allocates one slot per grid position, creates an image for each non-ground
 * cell, colours it by room and tints it by fraction. It also subscribes to the building's
 * authority change, which clears every cell and reruns Setup. Create, delete and update calls from
 * NavigationBar keep the cells array, indexed by cell id, in step with the building's rooms.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;


public class NavigationBarBuildingView : MonoBehaviour
{
    //Colors
    public Color playerColor;
    public Color typedColor;

	//Building parts
	public Image cellPrefab;
    private Building building;
    [SerializeField]
    private Image cellBackground;
    [SerializeField]
    private Text cellName;
    public Image[] cells;
	public Image highlight;
	public Image alarm;
    public Image raidAlarm;
    public GameObject copAlarm;

    //Building offset
    public int maxBuildingWidth = 8;

    //cell X, Y offsets
    public float xOffset = 3;
    public float yOffset = 3;

    //Authority
    public float authorityColorFall = 0.1f;
    
    public void SetHighlight(Color color)
	{
        highlight.color = color;
        highlight.gameObject.SetActive(true);
	}

	public void DisableHighlight()
	{
		highlight.gameObject.SetActive(false);
	}

	public void SetGenericAlarm(bool alarmState)
	{
		alarm.gameObject.SetActive(alarmState);
	}

    public void SetCopAlarm(bool alarmState)
    {
        copAlarm.gameObject.SetActive(alarmState);
    }

    public void SetRaidAlarm(bool alarmState, Color color)
    {
	    // Only clearing the alarm resets the tint to white; the multiply below then applies to
	    // whatever colour the image has.
	    if (!alarmState)
	    {
            raidAlarm.color = Color.white;
        }

        raidAlarm.color *= color;
        raidAlarm.gameObject.SetActive(alarmState);
    }

    public void Setup(Building building)
    {
        this.building = building;

        BuildingLayout layout = building.layout;

        int hSize = layout.GetHorizontalSize();
        int vSize = layout.GetVerticalSize();

        // Sized to the full grid, so cell ids must be below hSize * vSize.
        cells = new Image[hSize * vSize];

        for (int i = 0; i < layout.cells.Count; ++i)
        {
            CreateCell(layout.cells[i]);
        }

        // Re-added on each authority change through ChageAuthority→Setup; ClearAll does not
        // unsubscribe, so any earlier subscription is removed first.
        building.OnAuthorityChanged -= ChageAuthority;
        building.OnAuthorityChanged += ChageAuthority;

        int fraction = building.layout.GetFraction();

        // Buildings of fraction 1 keep the colours set by CreateCell, and all others are
        // recoloured.
        if (fraction != 1)
        {
            ChangeColor(fraction);
        }
    }

    public void ClearAll()
    {
        for (int i = 0; i < cells.Length; i++)
        {
            if (cells[i] != null)
            {
                Destroy(cells[i].gameObject);
            }
        }

        // Setup has to run after this before cells can be created or deleted again.
        cells = null;
    }

    public void CreateCell(Cell cell)
    {
        // A grid with no slots draws nothing.
        if (cells.Length <= 0) return;

        int width = cell.building.layout.GetHorizontalSize();

        if (cell is GroundCell) return;
            
        int index = cell.id;

        Vector2 pos;

        // Column times xOffset plus half the spare width, using integer division: id 5 in a 4-wide
        // building with maxBuildingWidth 8 and xOffset 3 gives 1*3 + 2*3 = 9.
        pos.x = index % width * xOffset + ((maxBuildingWidth - width) / 2) * xOffset;        
        // The row comes from the id, shifted so row upperFloors-1 sits at y 0, and then flipped
        // downward: with width 4, upperFloors 2 and yOffset 3, id 0 gives 3 and id 8 gives -3.
        pos.y = (index / width - (cell.building.buildingSettings.upperFloors - 1)) * -yOffset;

        var img = Instantiate(cellPrefab);
        img.transform.SetParent(this.transform, false);
        // Sibling index 0 renders first, so cells draw behind the overlays that share this parent.
        img.transform.SetSiblingIndex(0);
        img.GetComponent<RectTransform>().anchoredPosition = pos;
        cells[index] = img;

        ColorizeCell(img, cell);

        // When fraction colouring is on, this replaces the room colour from ColorizeCell for
        // buildings not of fraction 1.
        if (cell.building.fraction != 1 && SingletonMonoBehaviour<NavigationBar>.Instance.IsFractionColoringEnabled())
        {
            img.color = ChangeBrightness(SingletonMonoBehaviour<NavigationBar>.Instance.GetFractionColor(cell.building.fraction), 1 / authorityColorFall);
        }
    }

    public void DeleteCell(Cell cell)
    {
        int index = cell.id;

        if (cells.Length > 0 && cells[cell.id] != null)
        {
            Destroy(cells[index].gameObject);
            cells[index] = null;
        }
    }

    public void UpdateCell(Cell cell)
    {
        DeleteCell(cell);
        CreateCell(cell);
    }

    private void ColorizeCell(Image image, Cell cell)
    {
        if (cell is RoomCell)
        {
            // Rooms use their minimap colour, and other non-ground cells use playerColor.
            Room room = ((RoomCell)cell).GetRoom();

            image.color = room.GetRoomData().minimapRoomColor;
        }
        else
        {
            image.color = playerColor;
        }
    }

    public void ChageAuthority()
    {
        // ClearAll destroys the cell images, and Setup rebuilds them and subscribes again.
        ClearAll();
        Setup(building);
    }

    public void OnClick()
    {
        SingletonMonoBehaviour<NavigationBar>.Instance.SelectBuilding(building);
    }

    private void ChangeColor(int fraction)
    {
        foreach (var i in cells)
        {
            if (i == null) continue;

            if (fraction == 1)
            {
                i.color = ChangeBrightness(i.color, authorityColorFall);
            }
            else
            {
                if (SingletonMonoBehaviour<NavigationBar>.Instance.IsFractionColoringEnabled())
                {
                    i.color = ChangeBrightness(SingletonMonoBehaviour<NavigationBar>.Instance.GetFractionColor(fraction), 1 / authorityColorFall);
                }
                else
                {
                    i.color = ChangeBrightness(i.color, 1 / authorityColorFall);
                }
            }
        }
    }

    private Color ChangeBrightness(Color from, float strength)
    {
        HSBColor c = HSBColor.FromColor(from);
        // Only the HSB brightness is scaled: strength 10 on a brightness of 0.05 gives 0.5.
        c.b *= strength;

        return c.ToColor();
    }

    private void OnDestroy()
    {
        if (building != null)
        {
            // Detaches the handler so the building no longer calls into a destroyed view.
            building.OnAuthorityChanged -= ChageAuthority;
        }
    }
}
