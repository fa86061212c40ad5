/*
 * Static front end for notifications, reached through the instance stored in Awake, so every
 * static call needs a scene object that has already awoken. Floating text is spawned from prefabs
 * under the world or UI canvas. Model-based notifications are passed on to the NotificationPanel,
 * which owns their views. Style colours come from a serialized table.
 */
using UnityEngine;

[System.Serializable]
public class NotificationStyleDesc
{
    public NotificationStyle style;
    public Color imgBack;
    public Color back;
}

public class NotificationManager : MonoBehaviour
{
    public Camera uiCamera;
    public GameObject worldUICanvas;
    public GameObject notificationPrefab;
    public GameObject UINotificationPrefab;

    [SerializeField]
    NotificationPanel notificationBar;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private NotificationStyleDesc[] notificationStyles;
    [SerializeField]
    private Transform parentObject;
    static NotificationManager instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Returns the first table entry whose style matches, or null when none does.
    /// </summary>
    public static NotificationStyleDesc GetNotificationStyle(NotificationStyle style)
    {
        foreach (NotificationStyleDesc i in instance.notificationStyles)
        {
            if (i.style == style) return i;
        }
        return null;
    }

    public static void ShowNotification(string text, Vector3 pos)
    {
        ShowNotification(text, pos, Color.white);
    }

    public static void ShowNotification(string text, Vector3 pos, Color textColor, bool onUICamera = false)
    {
        // Projects the world point through the main camera into screen space and then back into
        // the UI camera's world space, so the text appears over the same spot.
        if (onUICamera)
        {
            Vector3 position = Camera.main.WorldToScreenPoint(pos);
            pos = instance.uiCamera.ScreenToWorldPoint(position);
        }
        else
        {
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(pos);
            // World-space text for a point outside the main camera's 0..1 viewport in x or y is
            // skipped and no object is created.
            if (!HelperClass.IsInRange(viewportPos.x, 0f, 1f) || !HelperClass.IsInRange(viewportPos.y, 0f, 1f))
            {
                return;
            }
        }
        GameObject obj = Instantiate(instance.notificationPrefab, pos, Quaternion.identity);
        obj.GetComponent<Notification>().Setup(text, textColor);
        obj.transform.SetParent(instance.worldUICanvas.transform);
    }

    public static void ShowUINotification(string text, Vector3 pos, Color textColor)
    {
        GameObject newNotif = Instantiate(instance.UINotificationPrefab, pos, Quaternion.identity);
        newNotif.transform.parent = instance.canvas.transform;
        newNotif.GetComponent<UINotification>().Setup(text, textColor);
        newNotif.transform.SetParent(instance.parentObject);
    }

    

    public static void AddInteractiveNotification(InteractiveNotificationModel notificationModel)
    {
        instance.notificationBar.CreateView(notificationModel);
    }

    public static void AddTaskNotification(TaskNotificationModel notificationModel)
    {
        instance.notificationBar.CreateView(notificationModel);
    }

    public static void RemoveInteractiveNotification(InteractiveNotificationModel notificationModel)
    {
        instance.notificationBar.RemoveView(notificationModel);
    }
}
