/*
 * Editor cell that keeps its own copy of a cell or room setting and draws it: a sprite picked from
 * the setting, a frame behind it except for ground cells, a selection marker and, for storage
 * rooms, a live preview. Init builds these children and must run before SetCellType reads them.
 * Touches toggle selection through SelectionManager, and only RoomData settings open or close the
 * context panel.
 */
using System;
using UnityEngine;

/// <summary>
/// 	Cell that is accessible in world editor.
/// </summary>
public class WorldEditorCell : Cell, ISelectable, IContextual, ITouchable
{
    /// <summary>
    /// 	Temporary public field for serialization.
    /// </summary>
    public Settings storedSetting;
    private GameObject selection;

    private SpriteRenderer roomBack;
    protected SpriteRenderer spriteView;

    private GameObject tempStoragePreview;

    public override void Init(CellSettings s)
    {
        base.Init(s);
        spriteView = gameObject.AttachGameObject("visibleCell").GetComponent<SpriteRenderer>();
        selection = gameObject.AttachGameObject("roomSelection");
        selection.transform.localScale *= 0.01f;
        // A second child built from the same prefab serves as the frame; sorting order -1 puts it
        // beneath sprites at order 0 or above.
        roomBack = gameObject.AttachGameObject("visibleCell").GetComponent<SpriteRenderer>();
        roomBack.sortingOrder = -1;
        roomBack.sprite = SpriteBase.GetSprite("frame");
        // Every cell starts as ground_cell, for which SetCellType hides the frame; this call must
        // follow the renderer setup above.
        SetCellType(Database<CellSettings>.GetInstance().GetItem("ground_cell"));
        gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0);
    }

    /// <summary>
    /// Sets the cell type.
    /// </summary>
    /// <param name="setting">Setting.</param>
    public void SetCellType(Settings setting)
    {
        // Keeps setting.Clone(), not the passed object, so later edits made through GetCellData go
        // to this copy.
        storedSetting = setting.Clone();
        roomBack.enabled = !(setting is CellSettings && (storedSetting as CellSettings).cellType == typeof(GroundCell));

        if (storedSetting is CellSettings)
        {
            spriteView.sprite = SpriteBase.GetSprite((storedSetting as CellSettings).baseSpriteName);
        }
        else if (storedSetting is RoomData)
        {
            spriteView.sprite = SpriteBase.GetSprite((storedSetting as RoomData).squareSpriteName);
        }

        // storaged data
        DestroyImmediate(tempStoragePreview);
        if (storedSetting is StorageRoomData)
        {
            UpdateStoragePreview<StorageRoomData, StorageEditorPreview>("StorageEditorPreview");
        }
        else if (storedSetting is MoneyStorageRoomData)
        {
            UpdateStoragePreview<MoneyStorageRoomData, MoneyStorageEditorPreview>("MoneyStorageEditorPreview");
        }
    }
    /// <summary>
    /// Spawns the named preview prefab at the cell's origin, subscribes to the data's OnDataChanged
    /// so the preview follows later edits, and draws it once now.
    /// </summary>
    void UpdateStoragePreview<T, TM>(string previewPrefabName) where T : BaseStorageRoomData, IDataChangeEvent where TM : IBaseStorageEditorPreview<T>
    {
        // Generic parameters are used because prefabs can't be spawned by type.
        tempStoragePreview = Instantiate(Database<NamedGameObject>.GetInstance().GetItem(previewPrefabName).gameObject);
        tempStoragePreview.transform.parent = transform;
        tempStoragePreview.transform.localPosition = Vector3.zero;
        var data = storedSetting as T;
        if (data != null)
            data.OnDataChanged += () =>
            {
                // A later SetCellType can destroy this preview while the data still raises the
                // event; Unity's bool test then fails and the update is skipped.
                if (tempStoragePreview && tempStoragePreview.GetComponent<TM>() != null)
                    tempStoragePreview.GetComponent<TM>().UpdatePreview(data);
            };
        tempStoragePreview.GetComponent<TM>().UpdatePreview(storedSetting as T);
    }

    /// <summary>
    /// Returns the stored copy itself; the room context panels write their fields straight into it.
    /// </summary>
    public Settings GetCellData()
    {
        return storedSetting;
    }

    /// <summary>
    /// 	Returns the sprite of this cell.
    /// </summary>
    /// <returns>The sprite.</returns>
    public Sprite GetSprite()
    {
        return spriteView.sprite;
    }

    /// <summary>
    /// Only when SelectionManager.TryGetResponse returns false does the touch toggle selection: an
    /// unselected cell is registered, a selected one clears the selection.
    /// </summary>
    public virtual void ProcessTouch(Vector3 pos)
    {
        if (!SelectionManager.TryGetResponse(this))
        {
            if (!SelectionManager.IsCurrentlySelected(this))
            {
                SelectionManager.RegisterSelection(this);
            }
            else
            {
                SelectionManager.ResetCurrentSelection();
            }
        }
    }

    #region ISelectable implementation
    public Type GetAssociatedType()
    {
        return storedSetting.GetType();
    }
    public bool TryRespond(ITouchable touchable)
    {
        return false;
    }
    public void OnDeselect()
    {
        // Unity's overloaded == is true once the object is destroyed, so late callbacks do
        // nothing.
        if (this == null)
        {
            return;
        }
        if (selection)
        {
            selection.SetActive(false);
        }
        if (ContextPanelController.DoesInstanceExist())
        {
            if (storedSetting is RoomData)
            {
                ContextPanelController.Instance.Hide(this);
            }
        }
    }

    public void OnSelect()
    {
        if (this == null)
        {
            return;
        }
        selection.SetActive(true);
        if (storedSetting is RoomData)
        {
            ContextPanelController.Instance.Show(this);
        }
    }

    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        // With a gamepad, UI navigation selects this cell unless it is already current;
        // ReferenceEquals compares identity without Unity's overloaded equality.
        if (InputManager.IsGamepadPresent && !ReferenceEquals(SelectionManager.GetCurrentSelection(), this))
        {
            SelectionManager.RegisterSelection(this);
        }
    }
    #endregion
}
