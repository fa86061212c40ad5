/*
 * Editor UI for choosing what to place and for managing the edited location. Each tab callback on
 * WorldEditorTopBar resets the bars, then fills the side container with WorldEditorTypeSelector
 * items, one per group of database entries; selecting one of them puts that group's entries into
 * the sub bar as brushes through the shared Instance. WorldEditorSettingSelectionWindow lists
 * Settings as WorldEditorSettingSelectionItem rows, keeps what is ticked in single or multiple
 * mode, and hands the keys, or the weighted entries, to a callback when done. The top bar also
 * loads, saves, refreshes and play-tests the location held by WorldEditor.Instance.
 */
#pragma warning disable 0649

using UnityEngine;
using Torretix.UI;
using Torretix.Input;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Window listing Settings entries so one or several can be picked, optionally each with a weight;
/// Open must run before ListSettings, because only Open creates the dictionary and list that
/// ListSettings fills.
/// </summary>
public class WorldEditorSettingSelectionWindow : BlockInteractionWindow
{
    [SerializeField]
    private GameObject itemPrefab;

    [SerializeField]
    private BaseContainer container;

    /// <summary>
    /// Ticked entries in the order they were ticked; in single mode the click handler keeps at most
    /// one here.
    /// </summary>
    private List<Settings> selectedSettings;

    /// <summary>
    /// One row per setting key, so preselection and the single-mode handler can click a row by its
    /// key; Dictionary.Add throws if the listed database holds the same key twice.
    /// </summary>
    private Dictionary<string, IUIContainerItem> storedItems;

    /// <summary>
    /// Receives a List&lt;string&gt; of keys, or in weighted mode a List&lt;WeightedSettings&gt;.
    /// </summary>
    private Action<IEnumerable> itemAction;

    private bool multiple;

    private bool weighted;

    /// <summary>
    /// Subscribed here and removed again in OnDisable, so each enable adds exactly one handler of
    /// each kind.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        container.OnItemClickAction += OnItemClickAction;
        container.OnItemDoubleClickAction += OnItemDoubleClickAction;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        container.OnItemClickAction -= OnItemClickAction;
        container.OnItemDoubleClickAction -= OnItemDoubleClickAction;
    }

    public override void Open()
    {
        base.Open();
        storedItems = new Dictionary<string, IUIContainerItem>();
        selectedSettings = new List<Settings>();
        container.Clear();
        storedItems.Clear();
    }

    /// <summary>
    /// Weighted mode wraps each setting in a new WeightedSettings whose weight comes from the
    /// matching entry of selection, or 0 when there is none; selection must then hold
    /// WeightedSettings, otherwise plain key strings. A selection key that is not in database makes
    /// the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public void ListSettings(IEnumerable database, Action<IEnumerable> onItemAction, bool allowMultiple = false, IEnumerable selection = null, bool allowWeighted = false)
    {
        multiple = allowMultiple;
        weighted = allowWeighted;
        itemAction = onItemAction;
        if (weighted)
        {
            foreach (Settings item in database)
            {
                storedItems.Add(item.key, container.CreateItem(new WeightedSettings(item.key, TryGetWeight(selection, item.key)), itemPrefab));
            }
            if (selection != null)
            {
                // Preselecting goes through the row's OnClick, the same path a user click takes,
                // so the row's tick and the click reported to the container match it.
                foreach (WeightedSettings preselected in selection)
                {
                    (storedItems[preselected.key] as WorldEditorSettingSelectionItem).OnClick();
                }
            }
            return;
        }
        foreach (Settings setting in database)
        {
            storedItems.Add(setting.key, container.CreateItem(setting, itemPrefab));
        }
        if (selection != null)
        {
            foreach (string key in selection)
            {
                (storedItems[key] as WorldEditorSettingSelectionItem).OnClick();
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first match's weight. Example: a selection of {a, 2} and {b,
    /// 5} gives 5 for key b, and 0 for key c or for a null selection.
    /// </summary>
    private float TryGetWeight(IEnumerable selection, string key)
    {
        if (selection != null)
        {
            foreach (WeightedSettings item in selection)
            {
                if (item.key == key)
                {
                    return item.weight;
                }
            }
        }
        return 0f;
    }

    /// <summary>
    /// Only in single mode: runs the click handling and then finishes the selection at once; in
    /// multiple mode a double click does nothing here.
    /// </summary>
    private void OnItemDoubleClickAction(object obj)
    {
        if (!multiple)
        {
            OnItemClickAction(obj);
            OnSelectionDone();
        }
    }

    /// <summary>
    /// Multiple mode toggles membership. Single mode unticks the entry if it is already ticked;
    /// otherwise, when another entry is ticked, it clicks that entry's row so its tick clears the
    /// way a user click would, and then adds the new one.
    /// </summary>
    private void OnItemClickAction(object obj)
    {
        Settings item = obj as Settings;
        if (multiple)
        {
            if (selectedSettings.Contains(item))
            {
                selectedSettings.Remove(item);
            }
            else
            {
                selectedSettings.Add(item);
            }
        }
        else if (selectedSettings.Contains(item))
        {
            selectedSettings.Remove(item);
        }
        else
        {
            if (selectedSettings.Count > 0)
            {
                (storedItems[selectedSettings[0].key] as WorldEditorSettingSelectionItem).OnClick();
            }
            selectedSettings.Add(item);
        }
    }

    /// <summary>
    /// Weighted mode hands out the WeightedSettings objects themselves, so weights edited in the
    /// rows' fields are included; otherwise the keys go out in tick order. An empty selection still
    /// calls itemAction, with an empty list, before the window closes.
    /// </summary>
    public void OnSelectionDone()
    {
        if (weighted)
        {
            List<WeightedSettings> list = new List<WeightedSettings>();
            foreach (WeightedSettings selectedSetting in selectedSettings)
            {
                list.Add(selectedSetting);
            }
            itemAction(list);
        }
        else
        {
            List<string> keys = new List<string>();
            foreach (Settings selectedSetting in selectedSettings)
            {
                keys.Add(selectedSetting.key);
            }
            itemAction(keys);
        }
        UIManager.Instance.CloseActiveWindow(true);
    }
}
/// <summary>
/// One row of the selection window: a tick sign plus either the key as text or, for
/// WeightedSettings data, an editable weight field.
/// </summary>
public class WorldEditorSettingSelectionItem : MonoBehaviour, IUIContainerItem, ISelectHandler
{
    private const float doubleClickTimeout = 0.5f;

    private float lastClickTime;

    [SerializeField]
    private Text label;

    [SerializeField]
    private Toggle toggleComponent;

    [SerializeField]
    private GameObject completeSign;

    [SerializeField]
    private UIEditableField weightField;

    /// <summary>
    /// Local tick state shown by completeSign; only OnClick flips it.
    /// </summary>
    private bool isSelected;

    private Settings data;

    private IUIContainer container;

    private bool isWeightedSettings;

    public void OnSelect(BaseEventData eventData)
    {
    }

    /// <summary>
    /// Flips the tick and redraws before reporting the data to the container, so the row is already
    /// updated when the container's handlers run.
    /// </summary>
    public void OnClick()
    {
        isSelected = !isSelected;
        UpdateState();
        container.MarkItemClicked(data);
    }

    public void DoubleClick()
    {
        container.ItemDoubleClicked(data);
    }

    /// <summary>
    /// The weighted check uses the runtime type of itemData, so one prefab serves both modes.
    /// </summary>
    public void Setup(object itemData, IUIContainer c)
    {
        isWeightedSettings = itemData is WeightedSettings;
        data = (itemData as Settings);
        container = c;
        UpdateState();
    }

    /// <summary>
    /// Rebuilds the weight field on every call with the current weight text and UpdateWeight as its
    /// callback.
    /// </summary>
    public void UpdateState()
    {
        weightField.gameObject.SetActive(isWeightedSettings);
        label.gameObject.SetActive(!isWeightedSettings);
        if (isWeightedSettings)
        {
            weightField.Setup(data.key, (data as WeightedSettings).weight.ToString(), UpdateWeight);
        }
        else
        {
            label.text = data.key;
        }
        completeSign.SetActive(isSelected);
    }

    /// <summary>
    /// Writes the parsed weight into the shared WeightedSettings object that OnSelectionDone later
    /// returns; float.Parse uses the current culture and throws FormatException on text that is not
    /// a number.
    /// </summary>
    public void UpdateWeight()
    {
        if (isWeightedSettings)
        {
            (data as WeightedSettings).weight = float.Parse(weightField.GetValue());
            UpdateState();
        }
    }

    public GameObject GetGameObject()
    {
        return base.gameObject;
    }
}
/// <summary>
/// Editor top bar: tab toggles fill the side bar with groups, and buttons load, save, refresh or
/// play-test the location.
/// </summary>
public class WorldEditorTopBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; WorldEditorTypeSelector reaches the bar only through it.
    /// </summary>
    public static WorldEditorTopBar Instance;

    [SerializeField]
    private BaseContainer sideContainer;

    [SerializeField]
    private BaseContainer subtypeContainer;

    [SerializeField]
    private Image[] topBarSelections;

    /// <summary>
    /// Open tab: 0 rooms, 1 characters, 2 decor, 3 buildings, -1 none; ReloadCurrentBar reads it.
    /// </summary>
    [SerializeField]
    private int currentSelection;

    [SerializeField]
    private GameObject typePrefab;

    [SerializeField]
    private GameObject brushPrefab;

    [SerializeField]
    private GameObject sideBar;

    [SerializeField]
    private GameObject subBar;

    [SerializeField]
    private GameObject decorBar;

    [SerializeField]
    private ScrollRect sidebarPrimaryScrollRect;

    [SerializeField]
    private ScrollRect sidebarSecondaryScrollRect;

    [SerializeField]
    private InputField locationNameInputField;

    /// <summary>
    /// Every tab handler starts here, so switching tabs rebuilds the bars from nothing; a
    /// normalized position of 1 scrolls both side lists to the top.
    /// </summary>
    public void Reset()
    {
        SelectionManager.ResetCurrentSelection();
        sideContainer.Clear();
        subtypeContainer.Clear();
        sidebarPrimaryScrollRect.verticalNormalizedPosition = 1f;
        sidebarSecondaryScrollRect.verticalNormalizedPosition = 1f;
        sideBar.SetActive(false);
        decorBar.SetActive(false);
        ResetSubBar();
        currentSelection = -1;
    }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Overwrites the field every frame with the current key, or "no location", so anything typed
    /// into it is replaced; names are set through the save prompt.
    /// </summary>
    private void Update()
    {
        locationNameInputField.text = ((WorldEditor.Instance.currentLocationSettings != null) ? WorldEditor.Instance.currentLocationSettings.key : "no location");
    }

    /// <summary>
    /// Appends without clearing, so callers reset the sub bar first.
    /// </summary>
    public void FillSubBar(IEnumerable data)
    {
        foreach (object datum in data)
        {
            subtypeContainer.CreateItem(datum, brushPrefab);
        }
        subBar.SetActive(true);
    }

    public void ResetSubBar()
    {
        subtypeContainer.Clear();
        subBar.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the open tab. Nothing happens for -1, which is also what the events and backgrounds
    /// tabs leave behind after Reset.
    /// </summary>
    public void ReloadCurrentBar()
    {
        switch (currentSelection)
        {
            case 0:
                OnRoomsClicked(true);
                break;
            case 1:
                OnCharactersClicked(true);
                break;
            case 2:
                OnDecorClicked(true);
                break;
            case 3:
                OnBuildingClicked(true);
                break;
        }
    }

    /// <summary>
    /// Toggle callback: switching off only resets. Cells are grouped by groupSpriteName with the
    /// "cell" group skipped, then rooms are grouped the same way; each group becomes one side item
    /// named by its key and carrying the group as its brushes, so a cell group and a room group
    /// with the same name give two items.
    /// </summary>
    public void OnRoomsClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
            return;
        }
        Reset();
        sideBar.SetActive(true);
        currentSelection = 0;
        IEnumerable<IGrouping<string, CellSettings>> cellGroups = from t in Database<CellSettings>.GetInstance().GetAll()
                                            group t by t.groupSpriteName;
        foreach (IGrouping<string, CellSettings> cellGroup in cellGroups)
        {
            if (cellGroup.Key == "cell")
            {
                continue;
            }
            sideContainer.CreateItem(cellGroup.Key, typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>()
                .Init(cellGroup);
        }
        IEnumerable<IGrouping<string, RoomData>> roomGroups = from t in Database<RoomData>.GetInstance().GetAll()
                                               group t by t.groupSpriteName;
        foreach (IGrouping<string, RoomData> roomGroup in roomGroups)
        {
            sideContainer.CreateItem(roomGroup.Key, typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>()
                .Init(roomGroup);
        }
    }

    /// <summary>
    /// Five fixed side items, one per fraction id; the GetType() equality keeps only entries whose
    /// type is exactly EmployeeData, not subclasses.
    /// </summary>
    public void OnCharactersClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
            return;
        }
        Reset();
        sideBar.SetActive(true);
        currentSelection = 1;
        sideContainer.CreateItem("neutral", typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>().Init(Database<CharacterData>.GetInstance().GetAll((CharacterData cd) => cd.GetType() == typeof(EmployeeData) && cd.fraction == FRACTIONS.NEUTRAL));
        sideContainer.CreateItem("player", typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>().Init(Database<CharacterData>.GetInstance().GetAll((CharacterData cd) => cd.GetType() == typeof(EmployeeData) && cd.fraction == FRACTIONS.PLAYER));
        sideContainer.CreateItem("enemy", typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>().Init(Database<CharacterData>.GetInstance().GetAll((CharacterData cd) => cd.GetType() == typeof(EmployeeData) && cd.fraction == FRACTIONS.AI_1));
        sideContainer.CreateItem("enemy2", typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>().Init(Database<CharacterData>.GetInstance().GetAll((CharacterData cd) => cd.GetType() == typeof(EmployeeData) && cd.fraction == FRACTIONS.AI_2));
        sideContainer.CreateItem("enemy3", typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>().Init(Database<CharacterData>.GetInstance().GetAll((CharacterData cd) => cd.GetType() == typeof(EmployeeData) && cd.fraction == FRACTIONS.AI_3));
    }

    /// <summary>
    /// Groups are filled only when the camera position lies over a building view; that building
    /// sets up the decor bar, and sprites are grouped by subName. Otherwise both bars show with no
    /// groups in them.
    /// </summary>
    public void OnDecorClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
            return;
        }
        Reset();
        sideBar.SetActive(true);
        decorBar.SetActive(true);
        currentSelection = 2;
        if (WorldEditor.Instance.layout.GetBuildingView(Camera.main.transform.position) != null)
        {
            decorBar.GetComponent<WorldEditorDecorSortingBar>().Setup(WorldEditor.Instance.layout.GetBuildingView(Camera.main.transform.position).GetComponent<WorldEditorBuildingView>().GetBuilding());
            Dictionary<string, List<NamedSprite>> dictionary = new Dictionary<string, List<NamedSprite>>();
            foreach (NamedSprite item in Database<NamedSprite>.GetInstance().GetAll())
            {
                if (!dictionary.ContainsKey(item.subName))
                {
                    dictionary.Add(item.subName, new List<NamedSprite>());
                }
                dictionary[item.subName].Add(item);
            }
            foreach (string key in dictionary.Keys)
            {
                sideContainer.CreateItem(key, typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>()
                    .Init(dictionary[key]);
            }
        }
    }

    /// <summary>
    /// Location-bound buildings are left out; the rest are grouped by sub_name.
    /// </summary>
    public void OnBuildingClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
            return;
        }
        Reset();
        sideBar.SetActive(true);
        currentSelection = 3;
        Dictionary<string, List<BuildingSettings>> dictionary = new Dictionary<string, List<BuildingSettings>>();
        foreach (BuildingSettings item in Database<BuildingSettings>.GetInstance().GetAll((BuildingSettings b) => !b.is_location_bound))
        {
            if (!dictionary.ContainsKey(item.sub_name))
            {
                dictionary.Add(item.sub_name, new List<BuildingSettings>());
            }
            dictionary[item.sub_name].Add(item);
        }
        foreach (string key in dictionary.Keys)
        {
            sideContainer.CreateItem(key, typePrefab).GetGameObject().GetComponent<WorldEditorTypeSelector>()
                .Init(dictionary[key]);
        }
    }

    /// <summary>
    /// Opens the event chain window instead of a side bar; currentSelection stays -1.
    /// </summary>
    public void OnEventsClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
        }
        else
        {
            Reset();
            UIManager.Instance.ToggleWindow<WorldEditorEventChainSetupWindow>().Setup();
        }
    }

    public void OnBackgroundsClicked(bool isOn)
    {
        if (!isOn)
        {
            Reset();
        }
        else
        {
            Reset();
            UIManager.Instance.ToggleWindow<WorldEditorBackgroundSettingsWindow>().SetupDefault();
        }
    }

    /// <summary>
    /// Loading happens only on "Yes"; LoadDefaultLocation drops the current layout without saving
    /// it.
    /// </summary>
    public void OnCreateNewLocationClicked()
    {
        UIManager.Instance.GetWindow<ModalWindow>().Show("Create new location", "Are you sure? All your unsaved data will be lost!", ModalWindow.InformationType.INFO, delegate
        {
            SelectionManager.ResetCurrentSelection();
            WorldEditor.Instance.LoadDefaultLocation();
        }, "Yes", null, "No");
    }

    /// <summary>
    /// Single-select list of locations; the callback loads the first returned key and does nothing
    /// when nothing was picked.
    /// </summary>
    public void OnLoadLocationClicked()
    {
        SelectionManager.ResetCurrentSelection();
        UIManager.Instance.ToggleWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<LocationSettings>.GetInstance().GetAll(), delegate(IEnumerable s)
        {
            List<string> list = s as List<string>;
            if (list != null && list.Count > 0)
            {
                WorldEditor.Instance.LoadLocation(list[0]);
            }
        });
    }

    /// <summary>
    /// The prompt starts out with the current key, and the layout is saved under whatever name is
    /// entered.
    /// </summary>
    public void OnSaveLocationClicked()
    {
        UIManager.Instance.ToggleWindow<TextInputPromptWindow>().SetupPrompt("Enter location name", delegate(string s)
        {
            WorldEditor.Instance.layout.SaveLocationData(s, temp: false, toPersistentData: false);
        }, WorldEditor.Instance.currentLocationSettings.key);
    }

    public void OnOpenLocationSettingsClicked()
    {
        UIManager.Instance.ToggleWindow<WorldEditorLocationSettingsWindow>().SetLocationSettings(WorldEditor.Instance.currentLocationSettings);
    }

    /// <summary>
    /// After "Yes", rewrites every building's stored data from the databases, then reloads the
    /// default location.
    /// </summary>
    public void OnRefreshDataClicked()
    {
        UIManager.Instance.GetWindow<ModalWindow>().Show("Reload default room and characters", "Are you sure? All your unsaved data will be lost!", ModalWindow.InformationType.INFO, delegate
        {
            RefreshData();
            WorldEditor.Instance.LoadDefaultLocation();
        }, "Yes", null, "No");
    }

    /// <summary>
    /// The first pass updates all buildings in memory, and the second saves each one to its own
    /// path. Each room entry that is not a BaseStorageRoomData is replaced by the database's
    /// RoomData with the same key: a layout with a base storage room at index 0 and another room at
    /// index 1 keeps index 0 and gets the database entry at index 1. Each character becomes a fresh
    /// instance of its preset.
    /// </summary>
    private void RefreshData()
    {
        List<BuildingSettings> all = Database<BuildingSettings>.GetInstance().GetAll();
        foreach (BuildingSettings item in all)
        {
            for (int i = 0; i < item.layout.roomData.Count; i++)
            {
                RoomData roomData = item.layout.roomData[i];
                if (!(roomData is BaseStorageRoomData))
                {
                    item.layout.roomData[i] = Database<RoomData>.GetInstance().GetItem(roomData.key);
                }
            }
            for (int j = 0; j < item.characters.charData.Count; j++)
            {
                CharacterData characterData = item.characters.charData[j];
                item.characters.charData[j] = Database<CharacterData>.GetInstance().GetItem(characterData.key).CreateInstanceFromPreset();
            }
        }
        foreach (BuildingSettings building in all)
        {
            StreamingAssetManager.Instance.SaveData(building, null, false, true, building.path);
        }
    }

    /// <summary>
    /// The layout is saved as "playTest", and the current key is kept as playTestOrigin;
    /// WorldEditor.Start reads that key back to give the play-test copy its original key after
    /// returning.
    /// </summary>
    public void OnPlayClicked()
    {
        Reset();
        StreamedSaves.Set("playTestOrigin", WorldEditor.Instance.currentLocationSettings.key);
        WorldEditor.Instance.layout.SaveLocationData("playTest", temp: false, toPersistentData: true);
        MusicController.Instance.PlayOnButtonClickSound();
        StreamedSaves.Set("location", WorldEditor.Instance.currentLocationSettings.key);
        StreamedSaves.Set("FromSave", val: false);
        StreamedSaves.Save();
        AudioController.StopAll(0.6f);
        SceneManager.LoadScene("Game");
    }
}
/// <summary>
/// Side bar item standing for one group of entries; selecting it lists the group's entries as
/// brushes in the sub bar.
/// </summary>
public class WorldEditorTypeSelector : MonoBehaviour, IUIContainerItem, ISelectable
{
    [SerializeField]
    private Text label;

    [SerializeField]
    private Image image;

    /// <summary>
    /// Set by Init right after CreateItem in every call shown, and passed as it is to FillSubBar.
    /// </summary>
    private IEnumerable data;

    public void Init(IEnumerable d)
    {
        data = d;
    }

    /// <summary>
    /// Never takes over other touches.
    /// </summary>
    public bool TryRespond(ITouchable touchable)
    {
        return false;
    }

    public void OnDeselect()
    {
        WorldEditorTopBar.Instance.ResetSubBar();
    }

    public void OnSelect()
    {
        WorldEditorTopBar.Instance.FillSubBar(data);
    }

    /// <summary>
    /// Clears the sub bar first because FillSubBar appends, so repeated clicks do not duplicate
    /// brushes.
    /// </summary>
    public void OnClick(bool b)
    {
        WorldEditorTopBar.Instance.ResetSubBar();
        OnSelect();
    }

    public void UpdateState()
    {
    }

    public GameObject GetGameObject()
    {
        return base.gameObject;
    }

    /// <summary>
    /// itemData is the group name, and its icon is the sprite named "brush_" plus that name, for
    /// example "brush_neutral" for the neutral characters group; the image is hidden when no such
    /// sprite exists.
    /// </summary>
    public void Setup(object itemData, IUIContainer container)
    {
        string text = itemData as string;
        label.text = text;
        Sprite sprite = SpriteBase.GetSprite("brush_" + text);
        if (sprite != null)
        {
            image.gameObject.SetActive(true);
            image.sprite = sprite;
        }
        else
        {
            image.gameObject.SetActive(false);
        }
    }
}
