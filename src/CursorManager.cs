/*
 * Sets hardware cursors by key, using textures registered in a shared Database in Awake. It also
 * spawns click and move-target effects under the main camera. The last move-target sprite is kept
 * so ClearArrow can destroy its parent, on request or whenever SelectionManager raises a new
 * selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class KeyCursorPair : Settings {
    public Texture2D texture;
}

public class CursorManager : MonoBehaviour {

    public static CursorManager Instance;

    public KeyCursorPair[] cursors;

    public CursorMode cursorMode = CursorMode.Auto;
    public Vector2 hotspot = Vector2.zero;

    SpriteRenderer tempSprite;

    public void Awake() {
        Instance = this;
        foreach (KeyCursorPair key in cursors) {
            Database<KeyCursorPair>.GetInstance().Add(key);
        }
    }

    void OnEnable() {
        SelectionManager.selectedEvent += ClearAfterNewSelection;
    }

    void OnDisable() {
        SelectionManager.selectedEvent -= ClearAfterNewSelection;
        Database<KeyCursorPair>.GetInstance().Clear();
    }

    /// <summary>
    /// Destroys the parent of the last move-target sprite. Unity's bool check skips this when none
    /// was spawned or it is already destroyed.
    /// </summary>
    public void ClearArrow() {
        if (tempSprite)
        {
            Destroy(tempSprite.transform.parent.gameObject);
        }
    }

    public void ClearAfterNewSelection(ISelectable selectable) {
        ClearArrow();
    }

    public void OnEmptyClick(Vector3 pos) {
        GameObject temp = GameobjectHelpers.AttachFx(Camera.main.gameObject, "Fx_empty_click");

        temp.transform.position = pos;
    }

    public void SetCursorState(string key) {
        Cursor.SetCursor(Database<KeyCursorPair>.GetInstance().GetItem(key).texture, hotspot, cursorMode);
    }

    public void ResetCursorState() {
        SetCursorState("default");
    }

    public void MoveToEffect(Vector3 pos) {
        GameObject temp = GameobjectHelpers.AttachFx(Camera.main.gameObject, "Fx_move_triangle");
        // The effect sits 0.07 units above pos, and its sprite is animated toward pos pushed 0.04
        // along +z.
        temp.transform.position = pos + Vector3.up * 0.07f;
        SpriteRenderer rend = temp.GetComponentInChildren<SpriteRenderer>();
        rend.HiglightAndMove(pos + Vector3.forward * 0.04f);

        Instance.tempSprite = rend;
    }
}
