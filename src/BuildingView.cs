/*
 * Drives the on-screen view of a building: its labels, decor sprites, fog, stats panel and move
 * and attack buttons. Setup links the view to its Building, builds the layout grid at this
 * object's position and then drops into the unfocused state. Focus changes switch the layout's
 * selectables on or off and remember the selection. Lock and language handlers are added in Awake
 * and the authority handler in Setup, and OnDestroy removes all three.
 */
using Torretix.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class BuildingView : MonoBehaviour, IFocusable
{
    [SerializeField]
    Text nameLabel;
    [SerializeField]
    Text energyLabel;
    [SerializeField]
    Text populationLabel;
    [SerializeField]
    GameObject layout;
    [SerializeField]
    SpriteRenderer fogView;
    [SerializeField]
    Transform uiTransform;
    [SerializeField]
    GameObject moveButton;
    [SerializeField]
    GameObject attackButton;
    [SerializeField]
    GameObject statsView;
    [SerializeField]
    Image statsViewBack;

    /// <summary>
    /// Set only in Setup, but Start's Localize and the focus handlers read it, so Setup must run
    /// before them.
    /// </summary>
    Building building;
    /// <summary>
    /// Remembers the selection across focus changes and restores it when focus returns.
    /// </summary>
    ISelectable lastSelected;

    List<GameObject> decor = new List<GameObject>();

    /// <summary>
    /// Turns off the navigation group and makes the layout's selectables interactable. The
    /// selection is restored at the end of the frame, after the selectables are enabled.
    /// </summary>
    public void OnFocusBecome()
    {
        InputManager.SetNavigationGroupState(false);

        foreach (Selectable sel in building.layout.selectables)
        {
            if (sel != null)
            {
                sel.interactable = true;
            }
        }

        StartCoroutine(SelectAfterFrameSkip());
    }

    /// <summary>
    /// Re-registers the remembered selection. When nothing is remembered, it keeps whatever is
    /// selected now for the next time.
    /// </summary>
    private IEnumerator SelectAfterFrameSkip()
    {
        yield return new WaitForEndOfFrame();
        if (lastSelected != null)
        {
            SelectionManager.RegisterSelection(lastSelected);
        }

        if (lastSelected == null)
        {
            lastSelected = SelectionManager.GetCurrentSelection();
        }
    }

    /// <summary>
    /// Mirrors OnFocusBecome. It saves a non-null current selection, disables every layout
    /// selectable, and clears the top panel buttons, the character selection and the gamepad
    /// actions.
    /// </summary>
    public void OnFocusLost()
    {
        InputManager.SetNavigationGroupState(true);
        if (SelectionManager.GetCurrentSelection() != null)
        {
            lastSelected = SelectionManager.GetCurrentSelection();
        }

        foreach (Selectable sel in building.layout.selectables)
        {
            if (sel != null)
            {
                sel.interactable = false;
            }
        }

        SingletonMonoBehaviour<TopPanel>.Instance.SetButtonsInteractibility(false);

        if (SingletonMonoBehaviour<CharacterSelection>.Instance.IsCharacterSelected())
        {
            SingletonMonoBehaviour<CharacterSelection>.Instance.DeselectCurrentCharacter();
        }

        SingletonMonoBehaviour<GamepadControls>.Instance.RemoveAllActions();
    }

    public void Setup(Building data)
    {
        building = data;
        building.buildingView = gameObject;

        building.OnAuthorityChanged += OnAuthorityChanged;

        building.characterManager.CheckJunkieQuantity();

        // layout.Init must run before GetEntranceCell, which reads the entrance index that Init
        // sets.
        building.layout.Init(transform.position);
        building.fightingManager.InitExplorationMap();

        // The fog starts visible only for fraction 1.
        if (building.fraction != 1) fogView.gameObject.SetActive(false);

        Vector3 entrancePos = building.layout.GetEntranceCell().transform.localPosition;
        Vector3 uiPos = uiTransform.localPosition;
        // Only x follows the entrance; the UI keeps its existing y and z.
        uiTransform.localPosition = new Vector3(entrancePos.x, uiPos.y, uiPos.z);

        // Places the stats panel left of the grid's left edge (half of horizontalSize cells at 0.4
        // each, plus 0.12) and below it by the rows past upperFloors. With horizontalSize 5, the x
        // offset is -1.12 and the backing width is 5 * 40 + 24 = 224.
        statsView.transform.localPosition = Vector3.left * (building.buildingSettings.horizontalSize * 0.2f + 0.12f) +
            Vector3.down * ((building.buildingSettings.verticalSize - building.buildingSettings.upperFloors) * 0.42f + 0.16f);
        statsViewBack.rectTransform.sizeDelta = new Vector2(building.buildingSettings.horizontalSize * 40f + 24f, 16f);

        GameObject newDecor;

        // decorId, decorPos and decorFlip are parallel lists read by the same index. Ids that
        // start with b_ go to the BackDecor layer and the rest to Foreground, and sortingOrder i
        // draws later entries on top within a layer.
        for (int i = 0; i < building.buildingSettings.decor.decorId.Count; i++)
        {
            string decor = building.buildingSettings.decor.decorId[i];
            newDecor = GameobjectHelpers.AttachNamedSprite(gameObject, decor);
            newDecor.transform.localPosition = building.buildingSettings.decor.decorPos[i];
            newDecor.GetComponent<SpriteRenderer>().flipX = building.buildingSettings.decor.decorFlip[i];
            newDecor.GetComponent<SpriteRenderer>().sortingLayerName = decor.StartsWith("b_") ? "BackDecor" : "Foreground";
            newDecor.GetComponent<SpriteRenderer>().sortingOrder = i;
            // this.decor is the field; inside the loop, the local string decor shadows it.
            this.decor.Add(newDecor);
        }

        // Leaves the view unfocused, then sets the buttons and fog for the current owner.
        OnFocusLost();

        OnAuthorityChanged();
    }

    public void EnableFog()
    {
        fogView.gameObject.SetActive(true);
        foreach (var cell in building.layout.cells)
        {
            if (cell is WalkableCell)
            {
                (cell as WalkableCell).EnableFog();
            }
        }
    }

    public void DisableFog()
    {
        fogView.gameObject.SetActive(false);
        foreach (var cell in building.layout.cells)
        {
            if (cell is WalkableCell)
            {
                (cell as WalkableCell).DisableFog();
            }
        }
    }

    public void OnAttackClicked()
    {
        SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<AttackWindow>().SetTargetBuilding(building);
    }

    public void OnAuthorityChanged()
    {
        // Other buildings also have their fog removed.
        ShowMoveAttackButtons();

        if (building.fraction != 1)
        {
            DisableFog();
        }
    }

    void Update()
    {
        // Character cycling reacts only while this view holds focus, and is ignored in the Editor
        // scene.
        if (ReferenceEquals(SingletonMonoBehaviour<FocusManager>.Instance.CurrentlyFocused, this))
        {
            if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("NextCharacter"))
            {
                if (SceneManager.GetActiveScene().name != "Editor")
                {
                    building.characterManager.SelectNext();
                }
            }

            if (SingletonMonoBehaviour<InputManager>.Instance.player.GetButtonDown("PrevCharacter"))
            {
                if (SceneManager.GetActiveScene().name != "Editor")
                {
                    building.characterManager.SelectPrevious();
                }
            }
        }
    }
    void Start()
    {
        Localize(null);
    }

    void Awake()
    {
        LockManager.LockChanged += UpdateMoveAttackState;

        LocalizationManager.Instance.OnLanguageChanged += Localize;
    }

    public void OnDestroy()
    {
        LockManager.LockChanged -= UpdateMoveAttackState;
        if (building != null)
        {
            building.OnAuthorityChanged -= OnAuthorityChanged;
        }

        LocalizationManager.Instance.OnLanguageChanged -= Localize;
    }

    private void Localize(string locale)
    {
        nameLabel.text = building.name;
    }

    /// <summary>
    /// Only the move and attack lock keys matter. The new state is not used directly, because
    /// ShowMoveAttackButtons reads it back from LockManager.
    /// </summary>
    private void UpdateMoveAttackState(string updatedLockKey, bool updatedLockState)
    {
        if (updatedLockKey == "FuncMoveEmployees" || updatedLockKey == "FuncAttackBuilding")
        {
            ShowMoveAttackButtons();
        }
    }

    /// <summary>
    /// The move button appears only on own buildings that are not fighting, the attack button only
    /// on other buildings, each while its function is unlocked.
    /// </summary>
    private void ShowMoveAttackButtons()
    {
        moveButton.SetActive(building.fraction == 1 && !building.fightingManager.IsFighting() &&
            LockManager.Instance.GetLockState("FuncMoveEmployees"));
        attackButton.gameObject.SetActive(building.fraction != 1 && LockManager.Instance.GetLockState("FuncAttackBuilding"));
    }

    public void MoveHereClicked()
    {
        SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<MoveCharactersWindow>().SetTargetBuilding(building);
    }

    public GameObject GetLayout()
    {
        return layout;
    }

    public Building GetBuilding()
    {
        return building;
    }
}
