/*
 * Tracks at most one dragged object globally: registering while another is held is ignored, and
 * ResetDragTarget clears it whatever object is passed.
 */
using UnityEngine;

public class DragDropManager : MonoBehaviour
{
    private static GameObject currentDragTarget;

    public static void RegisterDragTarget(GameObject dragTarget)
    {
        if (!currentDragTarget)
        {
            currentDragTarget = dragTarget;
        }
    }

    public static void ResetDragTarget(GameObject dragTarget)
    {
        currentDragTarget = null;
    }

    public static bool IsDragging()
    {
        return currentDragTarget != null;
    }

    public static GameObject GetDraggedObject()
    {
        return currentDragTarget;
    }
}
