/*
 * Builds a UI picture of a building's layout, one 14-unit Image cell per layout cell in a
 * row-major grid. GetPreview walks the cells in order, and the static currRoomIndex it shares with
 * CreateCell tells which roomData entry the current room cell belongs to, so CreateCell must run
 * before the room counter advances for that cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingPreview : MonoBehaviour
{
    private const int previewSize = 14;
    private static int currRoomIndex = 0;

    public static Transform GetPreview(BuildingSettings settings)
    {
        currRoomIndex = 0;
        int currRoomCellCount = 0;

        RectTransform rectTransform = new GameObject("BuildingPreview", typeof(RectTransform)).GetComponent<RectTransform>();

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, settings.horizontalSize * previewSize);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, settings.verticalSize * previewSize);

        var cells = settings.layout.cellSettings;

        for (int i = 0; i < cells.Count; i++)
        {
            RectTransform cellT = CreateCell(settings, i);
            if (cellT != null)
            {
                cellT.SetParent(rectTransform.transform);
            }
            //Dealing with the rooms
            if (cells[i].key == "room_cell")
            {
                if (currRoomCellCount <= 0)
                {
                    // A room spans size consecutive room cells; e.g. with size 3 the first room
                    // cell loads 3, and the third decrement reaches 0 and moves on to the next
                    // room.
                    currRoomCellCount = settings.layout.roomData[currRoomIndex].size;
                }
                if (--currRoomCellCount == 0)
                {
                    currRoomIndex++;
                }
            }
        }
        return rectTransform.transform;
    }

    private static RectTransform CreateCell(BuildingSettings settings, int cellId)
    {
        RectTransform cellT = new GameObject("Cell", typeof(Image)).GetComponent<RectTransform>();

        int horizontalSize = settings.horizontalSize;
        Image cellImg = cellT.GetComponent<Image>();
        if (settings.layout.cellSettings[cellId].key == "room_cell")
        {
            cellImg.sprite = SpriteBase.GetSprite(settings.layout.roomData[currRoomIndex].brushSpriteName);
            cellT.name = settings.layout.roomData[currRoomIndex].key;
        }
        else
        {
            cellImg.sprite = SpriteBase.GetSprite(settings.layout.cellSettings[cellId].brushSpriteName);
            cellT.name = settings.layout.cellSettings[cellId].key;
        }
        cellImg.SetNativeSize();

        // Column is cellId % horizontalSize and row is cellId / horizontalSize, centred on the
        // grid with 7 as half a cell; e.g. width 3, height 2, cell 4 gives x = 14 - 21 + 7 = 0 and
        // y = -14 + 14 - 7 = -7.
        cellT.transform.position = new Vector3((cellId % horizontalSize) * previewSize - (settings.horizontalSize * previewSize) / 2f + 7, (cellId / horizontalSize) * -previewSize + (settings.verticalSize * previewSize) / 2f - 7, 0);

        return cellT;
    }
}
