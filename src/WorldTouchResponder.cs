/*
 * Touch target for empty world space: it records the touch position for GetPosition and disables
 * its collider after each touch until the static Toggle enables it again.
 */
using UnityEngine;

public class WorldTouchResponder : MonoBehaviour, ITouchable
{
    static WorldTouchResponder Instance;

    Vector3 touchPos;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Allow to interact with creation panel
    /// </summary>
    public static void Toggle()
    {
        Instance.GetComponent<Collider>().enabled = true;
    }

    #region ITouchable implementation

    public void ProcessTouch(Vector3 pos)
    {
        touchPos = pos;
        if (!SelectionManager.TryGetResponse(this))
        {
        }

        GetComponent<Collider>().enabled = false;
    }

    public Vector3 GetPosition()
    {
        return touchPos;
    }
    #endregion
}
