/*
 * Shows one event of an event chain as a UI item. Setup stores the event and its container,
 * colours the image from a colour database keyed by the event key, and fills the labels. On the
 * first Update, DrawLine rotates and stretches a connector toward the parent event's transform.
 * Selection toggles a marker and swaps the arrow colour.
 */
using UnityEngine;
using UnityEngine.UI;
using Torretix.UI;

public class WorldEditorEventObject : MonoBehaviour, IUIContainerItem
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text callbackLabel;
    [SerializeField]
    private Text actionLabel;
    [SerializeField]
    private RectTransform connectionLine;
    [SerializeField]
    private GameObject selection;
    private EventObject eventObject;
    private IUIContainer container;
    private Database<KeyColorPair> colors;
    private Color arrowColor;

    /// <summary>
    /// Lets Update call DrawLine until one call completes.
    /// </summary>
    private bool once = true;

    public void Setup (object itemData, IUIContainer icontainer)
    {
        container = icontainer;
        eventObject = itemData as EventObject;
        colors = Database<KeyColorPair>.GetInstance();

        image.color = (Color)colors.GetItem(eventObject.key).color;
        // The arrow colour depends on whether the selection marker is already active in the
        // hierarchy.
        arrowColor = GetArrowColor (selection.activeInHierarchy);
        transform.Find ("Arrow").GetComponent<Image> ().color = arrowColor;
        name = eventObject.key;

        UpdateState ();
    }

    public void UpdateState()
    {
        callbackLabel.text = eventObject.callbackName;
        // Falls back to the key when the description is null or empty.
        actionLabel.text = string.IsNullOrEmpty(eventObject.description) ? eventObject.key : eventObject.description;
    }

    void Update()
    {
        if (once)
        {
            DrawLine ();
        }
    }

    public void DrawLine()
    {
        if(eventObject.parent == null)
        {
            // An event without a parent gets no connector, and clearing once stops further calls
            // from Update.
            connectionLine.gameObject.SetActive (false);
            once = false;
            return;
        }

        Vector3 from = connectionLine.position;
        RectTransform parentTransoform = UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().GetEventObjectTransform(eventObject.parent);
        // The target is the parent's position minus its whole sizeDelta: position (100,50) with
        // size (40,20) gives (60,30). The line width becomes half the distance to it.
        Vector3 to = parentTransoform.position - (Vector3) parentTransoform.sizeDelta;

        //Rotate to Parent
        connectionLine.Rotate (0, 0, Vector3.Angle (Vector3.right, to - from));

        //Recalculate Length
        connectionLine.sizeDelta = new Vector2 (0.5f * Vector3.Distance(from,to), 1);

        once = false;
    }

    public void OnSelect()
    {
        container.MarkItemClicked (eventObject);
    }

    public void SetSelectionSignState(bool state)
    {
        selection.SetActive (state);
        transform.Find ("Arrow").GetComponent<Image> ().color = GetArrowColor (state);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    private Color GetArrowColor(bool selectionState)
    {
        if (selectionState)
        {
            return Color.white;
        }

        // Looks up the key with "_arrow" appended, and uses black when there is no such entry.
        return colors.HasItem (eventObject.key + "_arrow") == true ? (Color)colors.GetItem (eventObject.key + "_arrow").color : Color.black;
    }
}
