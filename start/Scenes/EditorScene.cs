/*
 * Builds the world editor scene in code and wires it up. Build adds each root to the list from
 * Persistent.Ensure and hands that list to Kit.Finish last. TopBar comes first because the decor
 * bar, the windows and the dialog editor wire themselves to its toggles and buttons. Panel and
 * DetailPanels make the prefabs the controllers copy at run time. When no clock exists yet,
 * StartClock makes one after the next scene load and then unsubscribes itself.
 */
using System.Collections.Generic;
using Torretix.UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// Scene 3, "Editor": the world editor. WorldEditor (builds the edited location under its
    /// root), the camera with WorldEditorCameraController, and the canvas with the top bar
    /// (Canvas/WorldEditorTopBar/...Button), the navigation bar, the decor sorting bar, the context
    /// panels and the editor's windows with their prefabs.
    /// </summary>
    public static class EditorScene
    {
        public static void Build()
        {
            // Every root made below is added to this list, which goes to Kit.Finish at the end.
            List<GameObject> roots = Persistent.Ensure();

            // The editor's windows freeze the game clock and its camera and fog read it: in Unity
            // the clock of the level the editor was opened from lives on; one is made when the
            // editor is the first level-like scene.
            if (TimeManager.Instance == null)
            {
                // Subscribed only when no TimeManager exists yet. StartClock removes itself on its
                // first call.
                UnityEngine.SceneManagement.SceneManager.sceneLoaded += StartClock;
            }

            // The shared managers root, here extended with the thought manager and the world touch
            // responder.
            GameObject managers = MainMenuScene.Managers("Managers");
            managers.AddComponent<ThoughtManager>();
            managers.AddComponent<WorldTouchResponder>();
            roots.Add(managers);

            GameObject camera = GameScene.MainCamera("Main Camera");
            WorldEditorCameraController cameraController = camera.AddComponent<WorldEditorCameraController>();
            // The controller's widgets are filled before Fog is given the controller.
            Kit.FillWidgets(cameraController);
            GameScene.Fog(cameraController);
            roots.Add(camera);

            GameObject preview = Kit.Root("PlacingPreview");
            PlacingPreview placing = preview.AddComponent<PlacingPreview>();
            // The placing preview projects through the editor camera and uses a grid size of 1.
            Kit.Wire(placing, "gameCamera", camera.GetComponent<Camera>());
            Kit.Wire(placing, "gridSize", 1);
            roots.Add(preview);

            GameObject canvas = Ui.Canvas();
            canvas.AddComponent<UIManager>();
            // Built before the other panels: the decor bar and the windows look up the bar's
            // toggles and buttons by name.
            WorldEditorTopBar bar = TopBar(canvas);

            EditorNavigationBar nav = Kit.Child<EditorNavigationBar>(canvas, "EditorNavigationBar");
            nav.gameObject.AddComponent<Scrollbar>();
            Kit.Wire(nav, "buildingPrefab", Prefabs.Plain("EditorNavigationBuilding", typeof(RectTransform), typeof(Image)));

            WorldEditorDecorSortingBar decor = Kit.Child<WorldEditorDecorSortingBar>(canvas, "WorldEditorDecorSortingBar");
            Kit.Wire(decor, "decorSortingItemPrefab", Prefabs.Make<WorldEditorDecorView>("WorldEditorDecorView").gameObject);
            // The top bar receives the decor sorting bar's object as its decorBar.
            Kit.Wire(bar, "decorBar", decor.gameObject);

            ContextPanelController context = Kit.Child<ContextPanelController>(canvas, "ContextPanelController");
            // One hidden prefab per room and employee context panel; the controller gets them in
            // this order.
            Kit.Wire(context, "contextViews", new List<BaseContextPanel>
            {
                Panel<WorldEditorDecorRoomContextPanel>(),
                Panel<WorldEditorElectricityRoomContextPanel>(),
                Panel<WorldEditorEmployeeContextPanel>(),
                Panel<WorldEditorEmployeeRoomContextPanel>(),
                Panel<WorldEditorGarageRoomContextPanel>(),
                Panel<WorldEditorHealRoomContextPanel>(),
                Panel<WorldEditorMoneyStorageRoomContextPanel>(),
                Panel<WorldEditorPrisonRoomContextPanel>(),
                Panel<WorldEditorProductionRoomContextPanel>(),
                Panel<WorldEditorResearchRoomContextPanel>(),
                Panel<WorldEditorRestRoomContextPanel>(),
                Panel<WorldEditorSellRoomContextPanel>(),
                Panel<WorldEditorStorageRoomContextPanel>(),
                Panel<WorldEditorTrainingRoomContextPanel>(),
                Panel<WorldEditorUnlockRoomContextPanel>(),
            });

            // Needs the top bar: Windows finds backgroundsToggle and eventsToggle under it and
            // adds the dialog editor button to it.
            Windows(canvas, bar);
            roots.Add(canvas);

            GameObject editor = Kit.Root("WorldEditor");
            editor.AddComponent<WorldEditor>();
            roots.Add(editor);

            GameObject utilities = Kit.Root("GameUtilities");
            utilities.AddComponent<GameUtilities>();
            roots.Add(utilities);

            // Takes all roots, the persistent ones included.
            Kit.Finish(roots);
        }

        /// <summary>Once the scene is awake (the clock reads the global settings).</summary>
        private static void StartClock(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // Unsubscribes first, so the clock is considered on one scene load only.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= StartClock;
            // Nothing is made if a TimeManager appeared since Build ran.
            if (TimeManager.Instance == null)
            {
                new TimeManager(null);
            }
        }

        private static WorldEditorTopBar TopBar(GameObject canvas)
        {
            WorldEditorTopBar bar = Kit.Child<WorldEditorTopBar>(canvas, "WorldEditorTopBar");
            GameObject go = bar.gameObject;
            // The bar gets a type selector prefab and a brush prefab.
            Kit.Wire(bar, "typePrefab", Prefabs.Make<WorldEditorTypeSelector>("WorldEditorTypeSelector").gameObject);
            Kit.Wire(bar, "brushPrefab", Prefabs.Make<WorldEditorBrush>("WorldEditorBrush").gameObject);
            // Six category toggles start off and report changes to the bar's handlers.
            Toggle(go, "roomsToggle", bar.OnRoomsClicked);
            Toggle(go, "charactersToggle", bar.OnCharactersClicked);
            Toggle(go, "decorToggle", bar.OnDecorClicked);
            Toggle(go, "buildingToggle", bar.OnBuildingClicked);
            Toggle(go, "eventsToggle", bar.OnEventsClicked);
            Toggle(go, "backgroundsToggle", bar.OnBackgroundsClicked);
            // Each button calls the matching top bar handler.
            Ui.Button(go, "newLocationButton", bar.OnCreateNewLocationClicked);
            Ui.Button(go, "loadLocationButton", bar.OnLoadLocationClicked);
            Ui.Button(go, "saveLocationButton", bar.OnSaveLocationClicked);
            Ui.Button(go, "locationSettingsButton", bar.OnOpenLocationSettingsClicked);
            Ui.Button(go, "refreshDataButton", bar.OnRefreshDataClicked);
            Ui.Button(go, "playButton", bar.OnPlayClicked);
            return bar;
        }

        private static Toggle Toggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> onChange)
        {
            Toggle t = Kit.Child<Toggle>(parent, name);
            // Set off before the listener is added, so the handler does not run for the starting
            // state.
            t.isOn = false;
            t.onValueChanged.AddListener(onChange);
            return t;
        }

        private static void Windows(GameObject canvas, WorldEditorTopBar bar)
        {
            // A setting selection window with its item prefab, a done button and a close button.
            WorldEditorSettingSelectionWindow selection = Ui.Window<WorldEditorSettingSelectionWindow>(canvas);
            Kit.Wire(selection, "itemPrefab", Prefabs.Make<WorldEditorSettingSelectionItem>("WorldEditorSettingSelectionItem").gameObject);
            Ui.Button(selection.gameObject, "doneButton", selection.OnSelectionDone);
            MainMenuScene.CloseButton(selection);

            WorldEditorLocationSettingsWindow location = Ui.Window<WorldEditorLocationSettingsWindow>(canvas);
            Kit.Wire(location, "aiItemPrefab", Prefabs.Make<WorldEditorAISettingsItem>("WorldEditorAISettingsItem").gameObject);
            // Apply closes the location settings window after applying.
            Ui.Button(location.gameObject, "applyButton", location.ApplyAndClose);
            MainMenuScene.CloseButton(location);

            WorldEditorBackgroundSettingsWindow background = Ui.Window<WorldEditorBackgroundSettingsWindow>(canvas);
            Kit.Wire(background, "backgroundListItemPrefab", Prefabs.Make<WorldEditorBackgroundSettingsItem>("WorldEditorBackgroundSettingsItem").gameObject);
            Kit.Wire(background, "backgroundLayerContainerItem", Prefabs.Make<WorldEditorBackgroundLayerItem>("WorldEditorBackgroundLayerItem").gameObject);
            Ui.Button(background.gameObject, "saveButton", () => background.Save());
            Ui.Button(background.gameObject, "closeButton", background.CloseBackgroundSettingsWindow);
            // Closing switches the top bar's toggle off.
            Kit.Wire(background, "myToggle", bar.transform.Find("backgroundsToggle").GetComponent<Toggle>());

            WorldEditorEventChainSetupWindow events = Ui.Window<WorldEditorEventChainSetupWindow>(canvas);
            // The event chain window gets prefabs for event objects, rows and list items.
            Kit.Wire(events, "eventObjectPrefab", Prefabs.Make<WorldEditorEventObject>("WorldEditorEventObject").gameObject);
            // An Arrow Image child is added under the event object prefab when none is found
            // there.
            if (Kit.Prefab("WorldEditorEventObject").transform.Find("Arrow") == null)
            {
                Kit.Child<Image>(Kit.Prefab("WorldEditorEventObject"), "Arrow");
            }
            Kit.Wire(events, "rowObjectPrefab", Prefabs.Make<BaseContainer>("EventChainRow").gameObject);
            Kit.Wire(events, "eventChainListItemPrefab", Prefabs.Make<WorldEditorEventChainItem>("WorldEditorEventChainItem").gameObject);
            // One detail panel per concrete event node type, sorted by name.
            Kit.Wire(events, "eventObjectComposers", DetailPanels());
            Ui.Container(events, "eventChainListGo");
            Ui.Button(events.gameObject, "saveButton", () => events.Save());
            Ui.Button(events.gameObject, "closeButton", events.CloseEventChainWindow);
            Kit.Wire(events, "myToggle", bar.transform.Find("eventsToggle").GetComponent<Toggle>());
            // The action picker is made, wired to the window, and its selection changes go to
            // OnActionChange.
            Dropdown picker = Kit.Child<Dropdown>(events.gameObject, "eventDetailsActionPicker");
            Kit.Wire(events, "eventDetailsActionPicker", picker);
            picker.onValueChanged.AddListener(events.OnActionChange);

            // Windows that need no wiring here beyond being created on the canvas.
            Ui.Window<WorldEditorExperiencedPropertyWindow>(canvas);
            TextInputPromptWindow prompt = Ui.Window<TextInputPromptWindow>(canvas);
            Ui.Button(prompt.gameObject, "doneButton", prompt.OnCompleteInput);
            Ui.Window<ModalWindow>(canvas);
            Ui.Window<TipWindow>(canvas);
            PauseWindow pause = Ui.Window<PauseWindow>(canvas);
            GameObject controller = Kit.Child(canvas, "PauseWindowController");
            // The pause window's controller sits on its own child of the canvas.
            Kit.Wire(pause, "pauseController", controller.AddComponent<PauseWindowController>());

            // The dialog editor reads and writes the dialog files through DialogManager; a top bar
            // button shows it, its close button hides it.
            Kit.Child<DialogManager>(canvas, "DialogManager");
            // The dialog editor starts hidden; its close button hides it, and the top bar button
            // flips it between shown and hidden.
            GameObject dialogEditor = Kit.Child(canvas, "DialogEditorWindow");
            DialogEditorWindow dialogs = dialogEditor.AddComponent<DialogEditorWindow>();
            Ui.Button(dialogs, "_closeButton", () => dialogEditor.SetActive(false));
            Ui.Button(bar.gameObject, "dialogEditorButton", () => dialogEditor.SetActive(!dialogEditor.activeSelf));
            // Hidden last, after both buttons are wired.
            dialogEditor.SetActive(false);
        }

        /// <summary>A context panel prefab, hidden until ContextPanelController shows its copy.</summary>
        private static T Panel<T>() where T : BaseContextPanel
        {
            // Checked before Make: when the prefab already existed, it is returned as is, so it is
            // not hidden again and gets no second pair of listeners.
            bool made = Kit.HasPrefab(typeof(T).Name);
            T panel = Prefabs.Make<T>(typeof(T).Name);
            if (made) return panel;
            // The prefab stays inactive; ContextPanelController shows its own copy.
            panel.gameObject.SetActive(false);
            var editorPanel = panel as WorldEditorBaseContextPanel;
            if (editorPanel != null)
            {
                // The panel's two actions: remove the selected preset or entity, save it as a preset.
                UnityEventTools.AddPersistentListener(Ui.Button(editorPanel, "removeButton", null).onClick, editorPanel.OnRemove);
                UnityEventTools.AddPersistentListener(Ui.Button(editorPanel, "favoriteButton", null).onClick, editorPanel.OnSavePreset);
            }
            return panel;
        }

        /// <summary>One detail panel prefab per event node type, found by their GetAssociatedType.</summary>
        private static List<GameObject> DetailPanels()
        {
            var list = new List<GameObject>();
            // Scans the assembly for every concrete subclass of EventObjectDetailPanel.
            foreach (System.Type type in typeof(EventObjectDetailPanel).Assembly.GetTypes())
            {
                if (typeof(EventObjectDetailPanel).IsAssignableFrom(type) && type != typeof(EventObjectDetailPanel) && !type.IsAbstract)
                {
                    GameObject go = Kit.Prefab(type.Name);
                    // The component is added, and its widgets filled, only when the prefab named
                    // after the type lacks it.
                    if (go.GetComponent(type) == null) Kit.FillWidgets(go.AddComponent(type));
                    list.Add(go);
                }
            }
            // Ordinal sorting by name keeps the list order independent of GetTypes' order.
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            return list;
        }
    }
}
