/*
 * Lets the user drag a map image inside a frame, moving it by half the pointer delta and only
 * along an axis where both of its edges still lie beyond the frame's extents.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Map : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private RectTransform frame;
    private RectTransform rectT;

    public float top;
    public float bottom;
    public float left;
    public float right;

    void Awake()
    {
        rectT = GetComponent<RectTransform>();
    }

    //Limits the map to stay between it's boundaries
    public void ValidatePosition(Vector3 newPos)
    {
        // Each axis is accepted separately: e.g. frame height 200 at scale 1, rect yMin -300 and
        // yMax 300, newPos.y 50 gives -250 and 350, both beyond 200 either way, so y moves;
        // newPos.y 150 gives -150 and y stays.
        top = newPos.y + rectT.rect.yMin;
        bottom = newPos.y + rectT.rect.yMax;
        left = newPos.x + rectT.rect.xMin;
        right = newPos.x + rectT.rect.xMax;
        if (top < -frame.rect.height / canvas.scaleFactor)
        {
            if (bottom > frame.rect.height / canvas.scaleFactor)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, newPos.y, 0);
            }
        }
        if (right > frame.rect.width / canvas.scaleFactor)
        {
            if (left < -frame.rect.width / canvas.scaleFactor)
            {
                transform.localPosition = new Vector3(newPos.x, transform.localPosition.y, 0);
            }
        }
    }

    public void Update()
    {
        // Keeps the camera's orthographic size equal to the frame's height every frame.
        cam.orthographicSize = frame.rect.height;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops this map blocking raycasts during the drag so objects under the pointer still
        // receive events.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        DragDropManager.RegisterDragTarget(this.gameObject);
    }

    public void OnDrag(PointerEventData eventData)
    {
        ValidatePosition(rectT.localPosition + new Vector3(eventData.delta.x, eventData.delta.y, 0) * 0.5f);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        DragDropManager.ResetDragTarget(this.gameObject);
    }
}
