/*
 * Edits a LocationSettings object. The name key, description key and initial money fields write
 * back through OnApply, and the AI settings entries are shown as container items that UpdateView
 * rebuilds from settings.locationAISettings. Each list button opens a modal selection window over
 * a filtered database, passing the current list and replacing it with a copy of the chosen list.
 * RemoveAISettings relies on container items matching locationAISettings by position.
 */
using Torretix;
using Torretix.UI;
using UnityEngine;

public class WorldEditorLocationSettingsWindow : BlockInteractionWindow
{
    private LocationSettings settings;
    
    [SerializeField] private UIEditableField nameKey;
    [SerializeField] private UIEditableField descriptionKey;
    [SerializeField] private UIEditableField initialMoney;

    [SerializeField] private BaseContainer aiContainer;
    [SerializeField] private GameObject aiItemPrefab;
    
    /// <summary>
    /// The fields get OnApply as their callback, so edits are written to settings as they happen,
    /// not only on ApplyAndClose.
    /// </summary>
    public void SetLocationSettings(LocationSettings buildingSettings)
    {
        settings = buildingSettings;	    
	    nameKey.Setup("nameKey", settings.nameKey, OnApply);
        descriptionKey.Setup("descKey", settings.descKey, OnApply);
        initialMoney.Setup("initialMoney", settings.initialMoney.ToString(), OnApply);
        UpdateView();
    }
    
    public void OnApply()
    {
        settings.nameKey = nameKey.GetValue();
	    settings.descKey = descriptionKey.GetValue();
        int val;
        // Unparsable text sets 0, so "12a" gives 0, and the field is not refreshed to show it.
        settings.initialMoney = int.TryParse(initialMoney.GetValue(), out val) ? val : 0;
    }

    public void ApplyAndClose()
    {
        OnApply();
        UIManager.Instance.CloseActiveWindow();
    }

    private void UpdateView()
    {
	    // Cleared first so a rebuild does not duplicate items; a null list leaves the container
	    // empty.
	    aiContainer.Clear();
	    
	    if (settings.locationAISettings != null)
	    {
		    foreach (var aiSettings in settings.locationAISettings)
		    {
			    aiContainer.CreateItem(aiSettings, aiItemPrefab);
		    }
	    }
    }

    public void OnSetupJunkieListClicked()
    {
        // The result is cast to List<string> and copied through ToArray, so settings does not
        // share the window's list; a result of another type makes the cast null and ToArray throw.
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<CharacterData>.GetInstance().GetAll((c) => c is JunkieData), 
            (s) => { settings.junks = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.junks);
    }
	
	public void OnSetupRoomListClicked()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<RoomData>.GetInstance().GetAll(), 
            (s) => { settings.rooms = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.rooms);
    }
    
    public void OnSetupCharacterListClicked()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<CharacterData>.GetInstance().GetAll((c) => c.fraction == 1), 
            (s) => { settings.characters = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.characters);
    }

    public void OnSetupItemListClicked()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<CharacterItem>.GetInstance().GetAll(), 
            (s) => { settings.items = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.items);
    }

    public void OnSetupTruckListClicked()
    {
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<Truck>.GetInstance().GetAll((t) => t is DeliveryTruck), 
            (s) => { settings.trucks = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.trucks);
    }

    public void OnCopsSetupClicked()
    {
        // Only fraction 0 data that is neither CitizenData nor JunkieData is listed.
        UIManager.Instance.OpenModalWindow<WorldEditorSettingSelectionWindow>().ListSettings(Database<CharacterData>.GetInstance().GetAll((c) => c.fraction == 0 && !(c is CitizenData) && !(c is JunkieData)), 
            (s) => { settings.cops = new System.Collections.Generic.List<string>((s as System.Collections.Generic.List<string>).ToArray());}, true, settings.cops);
    }

    public void OnAddAI()
    {
	    // The list is created on the first add, since UpdateView and the removal read it only
	    // after this.
	    LocationAISettings item = new LocationAISettings();
	    if (settings.locationAISettings == null)
		    settings.locationAISettings = new System.Collections.Generic.List<LocationAISettings>();
	    
	    settings.locationAISettings.Add(item);
	    UpdateView();
    }

    /// <summary>
    /// The container index is used directly as the list index, which matches only while UpdateView
    /// has created one item per entry in list order.
    /// </summary>
    public void RemoveAISettings(WorldEditorAISettingsItem item)
    {
	    int index = aiContainer.items.IndexOf(item);
	    settings.locationAISettings.RemoveAt(index);
	    UpdateView();
    }
}
