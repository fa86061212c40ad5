/*
 * Assembles the level scene's object tree in code. Build first gets the persistent roots, then
 * adds, in order, the managers, the main camera, the placing preview, the main canvas with its
 * panels and windows, the Location root, the HUD canvas and the utilities. Each root is collected
 * in one list and handed to Kit.Finish. Most wiring sets named fields to children and prefabs made
 * by Kit and Prefabs, and reflection fills the avatar generator's nested types and each context
 * panel's ActionSetup fields. A sceneLoaded handler registered after Finish runs once and hooks
 * the sell and truck panel controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

namespace Start.Scenes
{
    /// <summary>
    /// Scene 2, "Game": a level. Location (its Awake builds the location from the data, under the
    /// "Location" root), the camera with CameraController, the level's managers, and the canvas
    /// with the UIManager, panels (TopPanel, NavigationBar, NotificationPanel, ...) and every game
    /// window with its item prefabs.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            // The list returned by Persistent.Ensure collects every root built below, and
            // Kit.Finish receives that same list at the end. A root made but never added to roots
            // is not part of what Finish receives.
            List<GameObject> roots = Persistent.Ensure();

            // Managers first: Location.Awake spawns characters (CharacterFactory) and starts the
            // main quest, which may already notify or open a dialog.
            GameObject managers = MainMenuScene.Managers("Managers");
            managers.AddComponent<ThoughtManager>();
            managers.AddComponent<CharacterFactory>();
            CharacterAvatarsGenerator avatars = managers.AddComponent<CharacterAvatarsGenerator>();
            // The avatar prefab is wired before Avatars fills the generator's two art lists. Both
            // steps act on the same CharacterAvatarsGenerator instance on the managers object.
            Kit.Wire(avatars, "avatarPrefab", Prefabs.CharacterAvatar());
            Avatars(avatars);
            managers.AddComponent<CharacterSelection>();
            // The pause controller is kept in a local because it is passed on: Windows wires it
            // into the PauseWindow and its continue button, and Hud binds the top panel's pause
            // button to it.
            PauseWindowController pause = managers.AddComponent<PauseWindowController>();
            managers.AddComponent<WorldTouchResponder>();
            roots.Add(managers);

            GameObject camera = MainCamera("Main Camera");
            camera.AddComponent<CameraController>();
            camera.AddComponent<BlurOptimized>();
            camera.AddComponent<BackgroundBlur>();
            // FillWidgets runs on the CameraController before Fog, which reads the controller's
            // fogFX field and sets that object's render texture and shader.
            Kit.FillWidgets(camera.GetComponent<CameraController>());
            Fog(camera.GetComponent<CameraController>());
            roots.Add(camera);

            GameObject preview = Kit.Root("PlacingPreview");
            PlacingPreview placing = preview.AddComponent<PlacingPreview>();
            // The preview's gameCamera is the Camera component that MainCamera added to this same
            // camera object.
            Kit.Wire(placing, "gameCamera", camera.GetComponent<Camera>());
            roots.Add(preview);

            // Canvas (UIManager, windows, dialogs, notifications) before Location: the main quest
            // starts in Location.Awake and may open a dialog or a notification at once.
            GameObject canvas = Ui.Canvas();
            canvas.AddComponent<UIManager>();
            // Panels takes the managers object as well as the canvas because the
            // NotificationManager goes on the managers object. Its fields still point at the
            // notification panel and canvases built under this canvas.
            Panels(canvas, managers);
            // Windows receives the pause controller so the PauseWindow and its continue button can
            // be wired to the same instance the HUD's pause button toggles.
            Windows(canvas, pause);
            roots.Add(canvas);

            GameObject location = Kit.Root("Location");
            location.AddComponent<Location>();
            roots.Add(location);

            // The HUD after Location: NavigationBar.OnEnable reads the location; building the
            // location reaches the navigation bar through its Instance before the bar wakes.
            GameObject hud = Ui.Canvas("HUD");
            // The HUD goes on its own canvas, separate from the main canvas that holds the
            // windows. It shares the pause controller with the PauseWindow built in Windows.
            Hud(hud, pause);
            roots.Add(hud);

            GameObject utilities = Kit.Root("GameUtilities");
            utilities.AddComponent<GameUtilities>();
            roots.Add(utilities);

            // Finish runs after every root has been added. The sceneLoaded handler is registered
            // after it, and the preview is deactivated after that.
            Kit.Finish(roots);

            // The sell panel's toggles and move-up buttons call its slot methods, and the truck panel's
            // toggles its OnToggleClicked, on the copies the controller makes when it wakes (after this
            // builder; listeners do not survive Instantiate).
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> wireSell = null;
            // The handler first unsubscribes itself, so it runs for exactly one sceneLoaded event
            // even when later scenes load. It is removed before any lookup that could throw.
            wireSell = (scene, mode) =>
            {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= wireSell;
                // GetComponentsInChildren with includeInactive true also finds the panel while it
                // or its parents are inactive. Index 0 takes the first match, so there must be at
                // least one SellRoomContextPanel under the canvas by then.
                SellRoomContextPanel sellPanel = canvas.GetComponentsInChildren<SellRoomContextPanel>(true)[0];
                for (int i = 0; i < 4; i++)
                {
                    // The loop index is copied to slot because a C# for loop shares one variable
                    // across iterations. Without the copy, every listener would read i after the
                    // loop, which is 4.
                    int slot = i;
                    // The toggle's bool argument is ignored, so a change in either direction calls
                    // ToggleSell for that slot.
                    sellPanel.transform.Find("productActivation" + i).GetComponent<Toggle>().onValueChanged.AddListener(on => sellPanel.ToggleSell(slot));
                    // Slot 0 has no move-up button, which matches ContextPanels creating moveUp
                    // children only for indices 1 to 3. Calling Find for moveUp0 would return
                    // null.
                    if (i > 0) sellPanel.transform.Find("moveUp" + i).GetComponent<Button>().onClick.AddListener(() => sellPanel.MoveUp(slot));
                }
                TruckViewContextPanel truckPanel = canvas.GetComponentsInChildren<TruckViewContextPanel>(true)[0];
                for (int i = 0; i < 4; i++)
                {
                    // The truck toggles need no slot index: each change, whichever toggle fires
                    // it, calls the same OnToggleClicked with no arguments.
                    truckPanel.transform.Find("item" + i).GetComponent<Toggle>().onValueChanged.AddListener(on => truckPanel.OnToggleClicked());
                }
            };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += wireSell;

            // PlacingPreview shows only while something is being placed.
            preview.SetActive(false);
        }

        /// <summary>
        /// The avatar art per character skin: a single picture (the data's avatar ids are skin
        /// names) and one of each face part (generated faces), blank sprites.
        /// </summary>
        private static void Avatars(CharacterAvatarsGenerator avatars)
        {
            // The three nested types are looked up by name among non-public nested types. If a
            // name is not found, GetNestedType returns null and the CreateInstance call below
            // throws.
            Type generator = typeof(CharacterAvatarsGenerator);
            Type pairType = generator.GetNestedType("AvatarTypePair", System.Reflection.BindingFlags.NonPublic);
            Type partsPairType = generator.GetNestedType("AvatarTypePartsPair", System.Reflection.BindingFlags.NonPublic);
            Type partsType = generator.GetNestedType("AvatarParts", System.Reflection.BindingFlags.NonPublic);
            var singles = new List<object>();
            var parts = new List<object>();
            // Each skin gets two entries that share its name as type, for example a skin "punk".
            // The single-picture pair gets a sprite named "punk". The parts pair gets an
            // AvatarParts whose six lists each hold one sprite, such as "punk_bodies" or
            // "punk_heads".
            foreach (string skin in DataNames.Of("characterSkin", "avatarID"))
            {
                // The true argument lets Activator use a non-public parameterless constructor.
                object single = Activator.CreateInstance(pairType, true);
                Kit.Wire(single, "type", skin);
                Kit.Wire(single, "sprite", new Sprite { name = skin });
                singles.Add(single);

                object face = Activator.CreateInstance(partsType, true);
                foreach (string list in new[] { "bodies", "heads", "hairs", "eyes", "noses", "mouths" })
                {
                    Kit.Wire(face, list, new List<Sprite> { new Sprite { name = skin + "_" + list } });
                }
                object pair = Activator.CreateInstance(partsPairType, true);
                Kit.Wire(pair, "type", skin);
                Kit.Wire(pair, "parts", face);
                parts.Add(pair);
            }
            // Both lists are built as List<object> because the element types are only known
            // through reflection. They are wired to the generator once, after every skin has been
            // processed.
            Kit.Wire(avatars, "singleAvatars", singles);
            Kit.Wire(avatars, "avatarParts", parts);
        }

        public static GameObject MainCamera(string name)
        {
            GameObject camera = Kit.Root(name);
            // The MainCamera tag is what Unity's Camera.main looks up, so code that uses
            // Camera.main reaches this camera.
            camera.tag = "MainCamera";
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographicSize = 3.84f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            return camera;
        }

        /// <summary>The FogFX of a camera controller: its render texture and shader.</summary>
        public static void Fog(Component cameraController)
        {
            // The cast assumes the controller's fogFX field holds a FogFX. Build calls this after
            // FillWidgets on the same controller.
            FogFX fog = (FogFX)Kit.Read(cameraController, "fogFX");
            Kit.Wire(fog, "renderTex", new RenderTexture());
            Kit.Wire(fog, "fxShader", new Shader());
        }

        /// <summary>The top panel (money, products, time) and the city navigation bar.</summary>
        private static void Hud(GameObject canvas, PauseWindowController pause)
        {
            TopPanel top = Kit.Child<TopPanel>(canvas, "TopPanel");
            // Its labels' backings are read from the label's parent.
            top.gameObject.AddComponent<Image>();
            var prodLabels = new List<Text>();
            // The top panel gets exactly four product labels, prodLabel0 to prodLabel3, wired as a
            // list in that order.
            for (int i = 0; i < 4; i++) prodLabels.Add(Kit.Child<Text>(top.gameObject, "prodLabel" + i));
            Kit.Wire(top, "prodLabels", prodLabels);
            Ui.Button(top.gameObject, "pauseButton", pause.TogglePause);
            Ui.Button(top.gameObject, "researchButton", top.OpenResearchWindow);
            // The window is looked up through UIManager.Instance when the button is clicked, not
            // when it is built. The windows therefore only need to exist by the first click. The
            // money button calls Show, while the buildings, staff and trucks buttons call Toggle.
            Ui.Button(top.gameObject, "moneyButton", () => UIManager.Instance.GetWindow<MoneyWindow>().Show());
            Ui.Button(top.gameObject, "buildingsButton", () => UIManager.Instance.GetWindow<BuildingManagementWindow>().Toggle());
            Ui.Button(top.gameObject, "staffButton", () => UIManager.Instance.GetWindow<StaffManagementWindow>().Toggle());
            Ui.Button(top.gameObject, "trucksButton", () => UIManager.Instance.GetWindow<TruckManagementWindow>().Toggle());
            Ui.Button(top, "backToEdior", top.BackToEditorClicked);
            // The free-employee button shows while the UITopbarFreeEmployees lock is open.
            Ui.Button(top, "freeEmployeeSelectionButton", top.SelectCurrentlyUnassignedEmployee).gameObject.AddComponent<LockStateUpdater>().lockKeyString = "UITopbarFreeEmployees";

            NavigationBar nav = Kit.Child<NavigationBar>(canvas, "NavigationBar");
            // Moving the map's selector moves the camera.
            nav.gameObject.AddComponent<Scrollbar>().onValueChanged.AddListener(v => nav.MoveCameraToBuilding());
            nav.gameObject.AddComponent<Image>();
            Kit.Wire(nav, "buildingCellPrefab", Prefabs.Make<NavigationBarBuildingView>("NavigationBarBuildingView"));
            NavigationBarTruckView truck = Prefabs.Make<NavigationBarTruckView>("NavigationBarTruckView");
            // TruckPairs maps every TruckType value to the same NavigationBarTruckView prefab.
            Kit.Wire(nav, "truckViewPairs", TruckPairs(truck));
            // One colour per fraction id (0 neutral, 1 player, 2..4 AI).
            Color[] colors = { new Color(0.5f, 0.5f, 0.5f), Color.green, Color.red, new Color(1f, 0.5f, 0f), new Color(1f, 0f, 1f) };
            var pairs = new List<NavigationBar.FractionColorPair>();
            // Each colour's index is cast to Fraction, so the array order must follow the Fraction
            // values. For example, colors[1] (green) becomes the pair for (Fraction)1.
            for (int i = 0; i < colors.Length; i++)
            {
                pairs.Add(new NavigationBar.FractionColorPair { fraction = (Fraction)i, color = colors[i] });
            }
            Kit.Wire(nav, "fractionColorPairs", pairs);
        }

        /// <summary>The scene objects living on the main canvas: notifications, context panels, ...</summary>
        private static void Panels(GameObject canvas, GameObject managers)
        {

            NotificationPanel panel = Kit.Child<NotificationPanel>(canvas, "NotificationPanel");
            // Each notification kind gets its own prefab, and the panel receives the prefab's
            // GameObject rather than the component. The task panel field takes the TaskListItem
            // prefab.
            Kit.Wire(panel, "basicNotification", Prefabs.Notification<BasicNotification>("BasicNotification").gameObject);
            Kit.Wire(panel, "distrTargetNotification", Prefabs.Notification<DistrictTargetNotification>("DistrictTargetNotification").gameObject);
            Kit.Wire(panel, "taskNotification", Prefabs.Notification<TaskNotification>("TaskNotification").gameObject);
            Kit.Wire(panel, "timerNotification", Prefabs.Notification<TimerNotification>("TimerNotification").gameObject);
            Kit.Wire(panel, "buttonNotification", Prefabs.Notification<ButtonNotification>("ButtonNotification").gameObject);
            Kit.Wire(panel, "taskPanel", Prefabs.Notification<TaskListItem>("TaskListItem").gameObject);

            NotificationManager notifications = managers.AddComponent<NotificationManager>();
            // WorldUICanvas is a child of the main canvas with a Canvas component of its own. The
            // manager receives it as worldUICanvas, alongside the main canvas's Canvas as canvas.
            GameObject worldCanvas = Kit.Child(canvas, "WorldUICanvas");
            worldCanvas.AddComponent<Canvas>();
            Kit.Wire(notifications, "worldUICanvas", worldCanvas);
            Kit.Wire(notifications, "notificationPrefab", Prefabs.Make<Notification>("Notification").gameObject);
            Kit.Wire(notifications, "UINotificationPrefab", Prefabs.Make<UINotification>("UINotification").gameObject);
            Kit.Wire(notifications, "notificationBar", panel);
            Kit.Wire(notifications, "canvas", canvas.GetComponent<Canvas>());
            var styles = new List<NotificationStyleDesc>();
            // There is one style entry per NotificationStyle value, all with white imgBack and
            // back colours, so adding an enum value automatically adds an entry.
            foreach (NotificationStyle style in Enum.GetValues(typeof(NotificationStyle)))
            {
                styles.Add(new NotificationStyleDesc { style = style, imgBack = Color.white, back = Color.white });
            }
            Kit.Wire(notifications, "notificationStyles", styles);

            GameObject info = Kit.Child(canvas, "InfoMessage");
            info.AddComponent<InfoMessage>();

            // The room action button is a child of the main canvas carrying Image, Button,
            // Animator, CanvasGroup and a Text child before RoomActionButton is added last.
            GameObject actionButton = Kit.Child(canvas, "RoomActionButton");
            actionButton.AddComponent<Image>();
            Button action = actionButton.AddComponent<Button>();
            actionButton.AddComponent<Animator>();
            actionButton.AddComponent<CanvasGroup>();
            Kit.Child<Text>(actionButton, "Text");
            RoomActionButton roomAction = actionButton.AddComponent<RoomActionButton>();

            ContextPanelController context = Kit.Child<ContextPanelController>(canvas, "ContextPanelController");
            // ContextPanels builds the prefab list, including its tip, sell and truck setup,
            // before the list is wired into the controller's contextViews.
            Kit.Wire(context, "contextViews", ContextPanels());

            GamepadControls gamepad = Kit.Child<GamepadControls>(canvas, "GamepadControls");
            // FillWidgets must run first: the list below reads five control fields from the
            // gamepad component, in the order submit, option1, option2, cancel, help. Otherwise
            // those fields are read before anything fills them.
            Kit.FillWidgets(gamepad);
            Kit.Wire(gamepad, "gamepadControlList", new[]
            {
                Kit.Read(gamepad, "submitControl"), Kit.Read(gamepad, "option1Control"), Kit.Read(gamepad, "option2Control"),
                Kit.Read(gamepad, "cancelControl"), Kit.Read(gamepad, "helpControl"),
            });
        }

        private static object TruckPairs(NavigationBarTruckView truck)
        {
            var list = new List<NavigationBar.TruckTypePrefabPair>();
            // One entry is made per TruckType value, each pointing to the same prefab instance
            // passed in.
            foreach (TruckType type in Enum.GetValues(typeof(TruckType)))
            {
                list.Add(new NavigationBar.TruckTypePrefabPair { type = type, prefab = truck });
            }
            return list;
        }

        /// <summary>
        /// A context panel prefab: its view (the part Show switches on) starts hidden.
        /// </summary>
        public static T Panel<T>(string name) where T : BaseContextPanel
        {
            // HasPrefab is checked before Make. When the named prefab already exists, the view,
            // hiding and action buttons are not added again, so repeated calls do not create
            // duplicate children or handlers.
            bool made = Kit.HasPrefab(name);
            T panel = Prefabs.Make<T>(name);
            if (!made)
            {
                // The view child starts inactive and is wired as the panel's view. ContextPanels
                // later switches it on for room panels and the employee panel.
                GameObject view = Kit.Child(panel.gameObject, "view");
                view.SetActive(false);
                Kit.Wire(panel, "view", view);
                // Hidden until Show: the controller shows no room panel while the employee one is active.
                panel.gameObject.SetActive(false);
                // One button per action the panel offers (upgradeAction, deleteAction, fireAction, ...):
                // a BaseActionHandler on the panel, its button a child named after the action's field.
                foreach (System.Reflection.FieldInfo f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    // Only fields whose declared type is exactly ActionSetup get a button. Public
                    // and non-public instance fields are both scanned, and fields inherited from
                    // base classes are included when they are public.
                    if (f.FieldType != typeof(Torretix.Input.ActionSetup)) continue;
                    // The button child is named after the field, for example a field upgradeAction
                    // gives a child "upgradeAction" with a Text child "Text" as its label.
                    Button button = Kit.Child<Button>(panel.gameObject, f.Name);
                    // Every ActionSetup field adds another BaseActionHandler to the same panel
                    // object. A panel with three such fields ends up with three handlers, each
                    // wired to its own button.
                    Torretix.Input.BaseActionHandler handler = panel.gameObject.AddComponent<Torretix.Input.BaseActionHandler>();
                    Kit.Wire(handler, "button", button);
                    Kit.Wire(handler, "buttonLabel", Kit.Child<Text>(button.gameObject, "Text"));
                    // The action name comes from the ActionSetup value already stored in the
                    // panel's field, read with GetValue on the prefab instance.
                    Kit.Wire(handler, "actionName", ((Torretix.Input.ActionSetup)f.GetValue(panel)).name);
                }
            }
            return panel;
        }

        /// <summary>One context panel prefab per contextual type (ContextPanelController instantiates them).</summary>
        private static List<BaseContextPanel> ContextPanels()
        {
            // The order matters: ContextPanels casts panels[0] to EmployeeContextPanel below,
            // while the sell, truck and production panels are found by type.
            var panels = new List<BaseContextPanel>
            {
                Panel<EmployeeContextPanel>("EmployeeContextPanel"),
                Panel<JunkieContextPanel>("JunkieContextPanel"),
                Panel<EmptyRoomCellContextPanel>("EmptyRoomCellContextPanel"),
                Panel<EntranceCellContextPanel>("EntranceCellContextPanel"),
                Panel<LadderCellContextPanel>("LadderCellContextPanel"),
                Panel<TruckViewContextPanel>("TruckViewContextPanel"),
                Panel<DecorRoomContextPanel>("DecorRoomContextPanel"),
                Panel<ElectricityRoomContextPanel>("ElectricityRoomContextPanel"),
                Panel<EmployeeRoomContextPanel>("EmployeeRoomContextPanel"),
                Panel<GarageRoomContextPanel>("GarageRoomContextPanel"),
                Panel<HealRoomContextPanel>("HealRoomContextPanel"),
                Panel<MoneyStorageRoomContextPanel>("MoneyStorageRoomContextPanel"),
                Panel<PrisonRoomContextPanel>("PrisonRoomContextPanel"),
                Panel<ProductionRoomContextPanel>("ProductionRoomContextPanel"),
                Panel<ResearchRoomContextPanel>("ResearchRoomContextPanel"),
                Panel<RestRoomContextPanel>("RestRoomContextPanel"),
                Panel<SellRoomContextPanel>("SellRoomContextPanel"),
                Panel<StorageRoomContextPanel>("StorageRoomContextPanel"),
                Panel<TrainingRoomContextPanel>("TrainingRoomContextPanel"),
                Panel<UnlockRoomContextPanel>("UnlockRoomContextPanel"),
            };
            // A room panel's help tip (ShowTip) is its room's description, e.g. room_sell_room_desc;
            // ShowTip needs the panel's view on (only the junkie panel switches its own on).
            foreach (BaseContextPanel room in panels.Where(p => p.name.EndsWith("RoomContextPanel") && !(p is ProductionRoomContextPanel)))
            {
                // The tip id is derived from the panel's name. For example,
                // "MoneyStorageRoomContextPanel" loses "ContextPanel" and becomes
                // "MoneyStorageRoom". The regex then puts an underscore before each capital that
                // follows a lowercase letter, giving "Money_Storage_Room", which lowercased yields
                // "room_money_storage_room_desc". EmptyRoomCellContextPanel does not match the
                // filter because its name ends in "CellContextPanel".
                Kit.Wire(room, "tipId", "room_" + System.Text.RegularExpressions.Regex.Replace(room.name.Replace("ContextPanel", ""), "(?<=[a-z])([A-Z])", "_$1").ToLowerInvariant() + "_desc");
                ((GameObject)Kit.Read(room, "view")).SetActive(true);
            }
            // This cast relies on EmployeeContextPanel being the first entry in the list above.
            EmployeeContextPanel employee = (EmployeeContextPanel)panels[0];
            // The effects prefab is only made when the field is still null, so a panel prefab that
            // already carries one keeps it.
            if (Kit.Read(employee, "effectsPrefab") == null)
            {
                Kit.Wire(employee, "effectsPrefab", Prefabs.Make<CharacterEffectContextView>("CharacterEffectContextView").gameObject);
            }
            // Its stats refresh (Update) while its view is on; Show switches the panel, not the view.
            ((GameObject)Kit.Read(employee, "view")).SetActive(true);
            // The sell panel's four slots: price label, icon, on/off toggle, and (below the first) a move-up button.
            BaseContextPanel sell = panels.Find(p => p is SellRoomContextPanel);
            // The slot children are only built when productActivations is still null, which keeps
            // a reused prefab from getting a second set of sellRate, productImage,
            // productActivation and moveUp children.
            if (Kit.Read(sell, "productActivations") == null)
            {
                var rates = new List<Text>();
                var icons = new List<Image>();
                var toggles = new List<Toggle>();
                var sprites = new List<Sprite>();
                for (int i = 0; i < 4; i++)
                {
                    rates.Add(Kit.Child<Text>(sell.gameObject, "sellRate" + i));
                    icons.Add(Kit.Child<Image>(sell.gameObject, "productImage" + i));
                    toggles.Add(Kit.Child<Toggle>(sell.gameObject, "productActivation" + i));
                    // The move-up buttons are created only for slots 1 to 3. They are not stored
                    // in a field; the sceneLoaded handler in Build finds them by name on the panel
                    // copy.
                    if (i > 0) Kit.Child<Button>(sell.gameObject, "moveUp" + i);
                    sprites.Add(new Sprite { name = "product_" + i });
                }
                Kit.Wire(sell, "sellRates", rates);
                // The mouse and gamepad fields receive the same list instance, so both refer to
                // the same four labels, and likewise for the icons.
                Kit.Wire(sell, "sellRatesGamepad", rates);
                Kit.Wire(sell, "productImages", icons);
                Kit.Wire(sell, "productImagesGamepad", icons);
                Kit.Wire(sell, "productActivations", toggles);
                Kit.Wire(sell, "productSprites", sprites);
            }
            // The truck panel's four load-type toggles (a new truck loads every type).
            BaseContextPanel truck = panels.Find(p => p is TruckViewContextPanel);
            // As with the sell panel, the four toggles item0 to item3 are only created when the
            // items field is still null.
            if (Kit.Read(truck, "items") == null)
            {
                var loads = new List<Toggle>();
                for (int i = 0; i < 4; i++)
                {
                    loads.Add(Kit.Child<Toggle>(truck.gameObject, "item" + i));
                    // Each toggle starts on, so the truck panel's load types all begin selected.
                    loads[i].isOn = true;
                }
                Kit.Wire(truck, "items", loads);
            }
            // The production panel's product picture, one per product type (Green..White).
            Kit.Wire(panels.Find(p => p is ProductionRoomContextPanel), "productionSprites", ProductSprites);
            return panels;
        }

        private static Sprite[] ProductSprites
        {
            // A new array with new sprites is built on each access. The production context panel
            // and the production description panel therefore get separate objects with the same
            // names in the same order.
            get { return new[] { new Sprite { name = "green" }, new Sprite { name = "purple" }, new Sprite { name = "brown" }, new Sprite { name = "white" } }; }
        }

        /// <summary>The room shop's lab description, with the same product pictures as the lab's panel.</summary>
        private static GameObject ProductionDescPanel()
        {
            ProductionRoomDescPanel desc = Prefabs.Make<ProductionRoomDescPanel>("ProductionRoomDescPanel");
            Kit.Wire(desc, "productionSprites", ProductSprites);
            return desc.gameObject;
        }

        /// <summary>Every game window, closed, with its item prefabs.</summary>
        private static void Windows(GameObject canvas, PauseWindowController pause)
        {
            // The room shop uses Shop, so it gets an item prefab with a Button, a container, and a
            // close button before its own category prefabs and description panels are added.
            RoomShopWindow roomShop = Shop<RoomShopWindow>(canvas, Prefabs.Item<RoomShopItem>("RoomShopItem", typeof(Button)).gameObject);
            Kit.Wire(roomShop, "categoryItemPrefab", Prefabs.CategoryItemGrid());
            Kit.Wire(roomShop, "categoryItemPrefabTutorial", Prefabs.CategoryItemGrid("CategoryItemGridTutorial"));
            // The description panels come from Prefabs.Make, except the production one, which also
            // needs its product sprites wired.
            Kit.Wire(roomShop, "roomDataComposers", new[]
            {
                Prefabs.Make<ElectricityRoomDescPanel>("ElectricityRoomDescPanel").gameObject,
                Prefabs.Make<EmployeeRoomDescPanel>("EmployeeRoomDescPanel").gameObject,
                Prefabs.Make<GarageRoomDescPanel>("GarageRoomDescPanel").gameObject,
                Prefabs.Make<HealRoomDescPanel>("HealRoomDescPanel").gameObject,
                Prefabs.Make<MoneyStorageRoomDescPanel>("MoneyStorageRoomDescPanel").gameObject,
                ProductionDescPanel(),
                Prefabs.Make<ResearchRoomDescPanel>("ResearchRoomDescPanel").gameObject,
                Prefabs.Make<RestRoomDescPanel>("RestRoomDescPanel").gameObject,
                Prefabs.Make<SellRoomDescPanel>("SellRoomDescPanel").gameObject,
                Prefabs.Make<StorageRoomDescPanel>("StorageRoomDescPanel").gameObject,
                Prefabs.Make<TrainingRoomDescPanel>("TrainingRoomDescPanel").gameObject,
            });
            Ui.Button(roomShop.gameObject, "buildButton", roomShop.PlaceSelectedRoom);

            // One UpgradedPropertyView prefab is shared by the room upgrades window and the
            // character item shop window.
            GameObject property = Prefabs.Make<UpgradedPropertyView>("UpgradedPropertyView").gameObject;
            RoomUpgradesWindow upgrades = Shop<RoomUpgradesWindow>(canvas, Prefabs.Item<RoomUpgradeShopItem>("RoomUpgradeShopItem", typeof(Button)).gameObject);
            Kit.Wire(upgrades, "upgradePropertyView", property);
            Ui.Button(upgrades, "submitButton", upgrades.OnSubmit);

            CharacterItemShopWindow items = Shop<CharacterItemShopWindow>(canvas, Prefabs.Item<CharacterItemShopItem>("CharacterItemShopItem", typeof(Button)).gameObject);
            Kit.Wire(items, "upgradePropertyView", property);
            Kit.Wire(items, "categoryItemPrefab", Prefabs.CategoryItemGrid().gameObject);
            Ui.Button(items, "buyButton", items.OnBuyClick);
            Ui.Button(items, "sellButton", items.OnSellClick);
            Ui.Button(items, "submitButton", items.OnEquipClick);

            HireWindow hire = Management<HireWindow>(canvas, Prefabs.CharacterRow<HireWindowItem>("HireWindowItem"));
            Ui.Button(hire, "rerollButton", hire.Reroll);
            // The truck shop starts sorted by "salary" instead of Management's default "name". Its
            // rows get labels named salary, speed, capacity and price.
            TruckShopWindow trucks = Management<TruckShopWindow>(canvas, Prefabs.TruckRow<TruckShopWindowItem>("TruckShopWindowItem", "salary", "speed", "capacity", "price"), "salary");
            // It is also the "price" sorting header: its second child is the sort arrow.
            Kit.Child(Ui.Button(trucks, "hireButton", trucks.HireSelected).gameObject, "arrow");
            // The building list's row: labels on backings as the truck list's, and one label per product.
            GameObject buildingRow = Prefabs.TruckRow<BuildingManagementItem>("BuildingManagementItem", "nameLabel", "electricityLabel", "populationLabel", "storageLabel", "staffLabel");
            // productionLabels are only wired when the row's field is still null. Range(1, 4)
            // yields 1 to 4, so the labels are prod1 to prod4, each inside its own Image backing
            // named prod1Back to prod4Back.
            if (Kit.Read(buildingRow.GetComponent<BuildingManagementItem>(), "productionLabels") == null)
            {
                Kit.Wire(buildingRow.GetComponent<BuildingManagementItem>(), "productionLabels",
                    Enumerable.Range(1, 4).Select(i => Kit.Child<Text>(Kit.Child<Image>(buildingRow, "prod" + i + "Back").gameObject, "prod" + i)));
            }
            // The building window's row prefab is the one completed above, and the window keeps
            // the default "name" sort.
            Management<BuildingManagementWindow>(canvas, buildingRow);
            StaffManagementWindow staff = Management<StaffManagementWindow>(canvas, Prefabs.CharacterRow<StaffMangementInfoItem>("StaffMangementInfoItem"));
            Ui.Button(staff, "selectButton", staff.SelectEmployee);
            Ui.Button(staff, "fireButton", staff.FireEmployee);
            // The truck management window, like the truck shop, starts sorted by "salary".
            Management<TruckManagementWindow>(canvas, Prefabs.TruckRow<TruckManagementItem>("TruckManagementItem", "salaryLabel", "capacityLabel", "speedLabel"), "salary");
            AttackWindow attack = Management<AttackWindow>(canvas, Prefabs.CharacterRow<AttackWindowItem>("AttackWindowItem"));
            Ui.Button(attack, "startTransitionButton", attack.Submit);
            MoveCharactersWindow move = Management<MoveCharactersWindow>(canvas, Prefabs.CharacterRow<MoveCharactersWindowItem>("MoveCharactersWindowItem"));
            Ui.Button(move, "startTransitionButton", move.Submit);

            ResearchWindow research = Ui.Window<ResearchWindow>(canvas);
            Kit.Wire(research, "researchItemPrefab", Prefabs.Item<ResearchItem>("ResearchItem", typeof(CanvasGroup), typeof(Selectable)));
            MainMenuScene.CloseButton(research);
            // The mouse buttons live under buttonControls (hidden while there is no research room).
            GameObject researchButtons = Kit.Child(research.gameObject, "buttonControls");
            Kit.Wire(research, "buttonControls", researchButtons);
            Kit.Wire(research, "startResearchButton", Ui.Button(researchButtons, "startResearchButton", research.StartResearch).gameObject);
            Kit.Wire(research, "cancelResearchButton", Ui.Button(researchButtons, "cancelResearchButton", research.CancelResearch).gameObject);
            Kit.Wire(research, "applyResearchButton", Ui.Button(researchButtons, "applyResearchButton", research.ApplyResearch).gameObject);
            Kit.Wire(research, "revertResearchButton", Ui.Button(researchButtons, "revertResearchButton", research.RevertLastResearch).gameObject);

            SellRoomPriorityWindow sell = Ui.Window<SellRoomPriorityWindow>(canvas);
            // The rows live under the container (their sibling order is the sell order).
            GameObject sellContainer = Kit.Child(sell.gameObject, "container");
            Kit.Wire(sell, "container", sellContainer.transform);
            var sellItems = new List<SellRoomPriorityItem>();
            // Each priority row starts with productType and sortingIndex both equal to its index
            // i. The initial sell order is therefore product 0 to 3, and item2, for example, sells
            // product 2 in third place.
            for (int i = 0; i < 4; i++)
            {
                SellRoomPriorityItem item = Kit.Child<SellRoomPriorityItem>(sellContainer, "item" + i);
                Kit.Wire(item, "productType", i);
                Kit.Wire(item, "sortingIndex", i);
                sellItems.Add(item);
            }
            Kit.Wire(sell, "items", sellItems);

            MoneyWindow money = Ui.Window<MoneyWindow>(canvas);
            MainMenuScene.CloseButton(money);
            TipWindow tip = Ui.Window<TipWindow>(canvas);
            MainMenuScene.CloseButton(tip);
            ImageTipWindow imageTip = Ui.Window<ImageTipWindow>(canvas);
            MainMenuScene.CloseButton(imageTip);

            EndLevelWinWindow win = Ui.Window<EndLevelWinWindow>(canvas);
            Kit.Wire(win, "panelStatsPrefab", Prefabs.PanelStats());
            EndLevelFailWindow fail = Ui.Window<EndLevelFailWindow>(canvas);
            Kit.Wire(fail, "panelStatsPrefab", Prefabs.PanelStats());
            // Both end-of-level windows share one loop, so each gets a hidden backToEditorButton
            // and restartButton.
            foreach (EndLevelBaseWindow end in new EndLevelBaseWindow[] { win, fail })
            {
                // Restart and back-to-editor show only in a play-test (OnFocusBecome turns them on).
                Ui.Button(end, "backToEditorButton", null).gameObject.SetActive(false);
                Ui.Button(end, "restartButton", null).gameObject.SetActive(false);
            }

            Ui.Window<ModalWindow>(canvas);
            Ui.Window<TextInputPromptWindow>(canvas);

            PauseWindow pauseWindow = Ui.Window<PauseWindow>(canvas);
            // The pause window holds the same controller that the HUD pause button toggles, and
            // its continue button calls that controller's Continue.
            Kit.Wire(pauseWindow, "pauseController", pause);
            Ui.Button(pauseWindow.gameObject, "continueButton", pause.Continue);

            DialogWindows(canvas);
        }

        private static T Shop<T>(GameObject canvas, GameObject itemPrefab) where T : Component
        {
            T w = Ui.Window<T>(canvas);
            Kit.Wire(w, "itemPrefab", itemPrefab);
            Ui.Container(w, "containerObject");
            MainMenuScene.CloseButton(w);
            return w;
        }

        /// <summary>A list window: rows under scroll/container, sorted first by `sort` (a header key).</summary>
        private static T Management<T>(GameObject canvas, GameObject itemPrefab, string sort = "name") where T : Component
        {
            T w = Ui.Window<T>(canvas);
            Kit.Wire(w, "lastSort", sort);
            Kit.Wire(w, "itemPrefab", itemPrefab);
            GameObject scroll = Kit.Child(w.gameObject, "scroll");
            scroll.AddComponent<ScrollRect>();
            Kit.Wire(w, "container", Kit.Child(scroll, "container"));
            Kit.Wire(w, "emptyMessagePrefab", Prefabs.Label("EmptyMessage"));
            MainMenuScene.CloseButton(w);
            return w;
        }

        private static void DialogWindows(GameObject canvas)
        {
            // The three chat prefabs are made once and shared. All three dialog windows get the
            // same left and right message prefabs, and the phone and encounter windows share the
            // same choice prefab.
            ChatMessage left = Prefabs.ChatMessage("ChatMessageLeft");
            ChatMessage right = Prefabs.ChatMessage("ChatMessageRight");
            ChatMessage choice = Prefabs.ChatMessage("ChatChoice");

            PlotDialogWindow plot = Ui.Window<PlotDialogWindow>(canvas);
            // A CanvasGroup is added only to the plot dialog, which also gets dedicated
            // heroMessage and opponentMessage children alongside the shared chat prefabs.
            plot.gameObject.AddComponent<CanvasGroup>();
            Chat(plot, left, right);
            Kit.Wire(plot, "heroMessage", Kit.Child<ChatMessage>(plot.gameObject, "heroMessage"));
            Kit.Wire(plot, "opponentMessage", Kit.Child<ChatMessage>(plot.gameObject, "opponentMessage"));
            // "Next" (key Next, or the next button) shows the next line; holding it skips.
            Kit.Child<PlotDialogWindowControls>(plot.gameObject, "controls");
            // The next button calls RefreshView and the skip button calls Hide, so skipping closes
            // the plot dialog.
            Ui.Button(plot.gameObject, "nextButton", plot.RefreshView);
            Ui.Button(plot.gameObject, "skipButton", plot.Hide);

            PhoneDialogWindow phone = Ui.Window<PhoneDialogWindow>(canvas);
            Chat(phone, left, right);
            Kit.Wire(phone, "choicePrefab", choice);
            // Its "next" button shows the next line.
            Ui.Button(phone, "testButton", phone.Next);
            Kit.Wire(phone, "typingAnimationPrefabLeft", Prefabs.Plain("TypingLeft", typeof(RectTransform)));
            Kit.Wire(phone, "typingAnimationPrefabRight", Prefabs.Plain("TypingRight", typeof(RectTransform)));

            EncounterDialogWindow encounter = Ui.Window<EncounterDialogWindow>(canvas);
            Chat(encounter, left, right);
            Kit.Wire(encounter, "choicePrefab", choice);

            // The dialog manager sits on its own child of the main canvas and is wired to the
            // three dialog windows built just above.
            GameObject dialogs = Kit.Child(canvas, "DialogManager");
            DialogManager manager = dialogs.AddComponent<DialogManager>();
            Kit.Wire(manager, "plotDialog", plot);
            Kit.Wire(manager, "phoneDialog", phone);
            Kit.Wire(manager, "encounterDialog", encounter);
            // Portrait head animations, one per speaker ("<speaker>_0").
            var heads = new List<AnimatorOverrideController>();
            // One override controller is made per speaker name, named with a "_0" suffix. A
            // speaker "guard", for example, gives a controller named "guard_0".
            foreach (string speaker in DataNames.Speakers()) heads.Add(new AnimatorOverrideController { name = speaker + "_0" });
            Kit.Wire(manager, "_controllers", heads);
        }

        /// <summary>A dialog window's chat prefabs and portraits (an animated Image whose first child is the static portrait).</summary>
        private static void Chat(Component window, ChatMessage left, ChatMessage right)
        {
            Kit.Wire(window, "messagePrefabLeft", left);
            Kit.Wire(window, "messagePrefabRight", right);
            // Each dialog window gets two portrait children, one per side, named after the field
            // they fill. Each portrait has an Image, an Animator that is wired into that field,
            // and an Image child named "static".
            foreach (string field in new[] { "leftPortraitAnimated", "rightPortraitAnimated" })
            {
                GameObject portrait = Kit.Child(window.gameObject, field);
                portrait.AddComponent<Image>();
                Kit.Wire(window, field, portrait.AddComponent<Animator>());
                Kit.Child<Image>(portrait, "static");
            }
        }
    }
}
