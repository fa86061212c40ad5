/*
 * Drives the world editor scene through Play commands (touch, click, call, set, mouse, key) and
 * checks both the editor's objects and the JSON it writes under the StreamingAssets Data folder.
 * Each test's constructor loads the editor scene and then snapshots the bytes of every file and
 * the list of every folder there. Dispose compares against that snapshot: it deletes the files and
 * folders a test made, writes changed files back, and brings the matching Database entries in line
 * by removing new keys and re-reading restored ones. The helpers Row, Choose, Brush and Save turn
 * visible labels and prompts into the object paths that Play commands take, so tests can name rows
 * by their text instead of by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The world editor's jobs (scene "Editor"). The editor writes into the StreamingAssets copy
    /// beside the program: each test puts back every file it changed there (and the database
    /// entries read from them) and deletes the files it made.
    /// </summary>
    public class EditorTests : FailsOnThrow
    {
        /// <summary>
        /// Path prefixes of the editor's top bar, name prompt, picker window and context panels;
        /// tests append child names to them to build the paths Commands.Find and Play.Run expect.
        /// </summary>
        private const string Bar = "Canvas/WorldEditorTopBar/";
        private const string Prompt = "Canvas/TextInputPromptWindow/";
        private const string Pick = "Canvas/WorldEditorSettingSelectionWindow/";
        private const string Panels = "Canvas/ContextPanelController/view/";
        /// <summary>
        /// Root of every snapshot and of every path built by Data.
        /// </summary>
        private static string Assets { get { return Application.streamingAssetsPath; } }
        /// <summary>
        /// Maps each file path that existed at construction to its bytes; in Dispose a path missing
        /// from it marks a file the test made.
        /// </summary>
        private readonly Dictionary<string, byte[]> before;
        /// <summary>
        /// Every directory present at construction; Dispose deletes any directory not in this list.
        /// </summary>
        private readonly string[] folders;

        public EditorTests()
        {
            // The scene loads before the snapshot is taken, so files written while the editor
            // starts up count as already there and are left alone.
            Play.Scene(Boot.EditorScene);
            // Keys are full paths, so they are unique; each file's whole content is held in memory
            // for the comparison in Dispose.
            before = Directory.GetFiles(Assets, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllBytes);
            folders = Directory.GetDirectories(Assets, "*", SearchOption.AllDirectories);
        }

        /// <summary>
        /// Runs after each test and undoes its file and database changes before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            // Only files present now are visited.
            foreach (string file in Directory.GetFiles(Assets, "*", SearchOption.AllDirectories))
            {
                byte[] old;
                // When made is true, old stays null; it is read only on the branch where made is
                // false.
                bool made = !before.TryGetValue(file, out old);
                // The event-chain window edits its chain in place, saved or not.
                if (!made && old.SequenceEqual(File.ReadAllBytes(file)) && !file.Contains("EventChain")) continue;
                // Read before restoring, so a made file still yields the key the test gave it;
                // Read returns null for files outside a Data folder.
                Settings item = Read(file);
                // Made files go; changed files get their snapshot bytes back.
                if (made) File.Delete(file);
                else File.WriteAllBytes(file, old);
                // Files outside Data, such as dialogs or outputto.txt, only needed the file step.
                if (item == null) continue;
                // A made entry leaves its database too (pickers list them); a changed one is read again.
                Type type = typeof(Settings).Assembly.GetType(Path.GetFileName(Path.GetDirectoryName(file))) ?? item.GetType();
                // The folder name picks the settings type, so Data/RoomData/x.json gives RoomData;
                // for a file in a subfolder such as BuildingSettings/ed_saved/ the folder name is
                // no type and the deserialized object's own type is used. Database<T> is closed
                // over that type and its static GetInstance is called by reflection because the
                // type is known only at run time.
                var db = (ISettingsDatabase)typeof(Database<>).MakeGenericType(type).GetMethod("GetInstance").Invoke(null, null);
                if (made)
                {
                    // A made entry is dropped by key, so pickers in later tests no longer list it.
                    db.Remove(item.key);
                    // Nothing on disk to re-read for a made file.
                    continue;
                }
                // The entry still in the database is fetched first so that its location-bound mark
                // can be copied onto the re-read one.
                Settings current = db.GetSettings(item.key);
                // Re-read from the restored bytes, so the database gets the original content
                // rather than the test's edit.
                item = Read(file);
                ((StreamedSettings)item).path = file;
                // The location-bound mark is not in the file: the entry read again keeps it.
                if (item is EventChain) ((EventChain)item).is_location_bound = ((EventChain)current).is_location_bound;
                // Same copy for buildings; like the chain case, it casts the database entry to the
                // file's type.
                if (item is BuildingSettings) ((BuildingSettings)item).is_location_bound = ((BuildingSettings)current).is_location_bound;
                // The re-read entry, with its path and mark set, goes back into the database.
                db.AddSettings(item, true);
            }
            // Longest paths first, so a nested new folder is deleted before its parent; deleting
            // the parent first would remove the child and make its own Delete fail.
            foreach (string folder in Directory.GetDirectories(Assets, "*", SearchOption.AllDirectories).Except(folders).OrderByDescending(f => f.Length))
            {
                // Recursive, so any leftover content inside goes as well.
                Directory.Delete(folder, true);
            }
            // Runs last, after the files and databases are back to the snapshot.
            base.Dispose();
        }

        private static Settings Read(string file)
        {
            // Settings live only under a Data folder; everything else gets null.
            if (!file.Contains(Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar)) return null;
            // TypeNameHandling.Auto lets a $type entry in the JSON choose the concrete Settings
            // subclass, which the casts such as LocationSettings or RoomData rely on.
            return JsonConvert.DeserializeObject<Settings>(File.ReadAllText(file), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }

        private static string Data(string path)
        {
            // For example, Data("LocationSettings/ed_saved.json") gives the streaming assets
            // folder, then Data, then that relative path.
            return Path.Combine(Assets, "Data", path);
        }

        /// <summary>The path of the row under container (rows share one name) whose text reads label.</summary>
        private static string Row(string container, string label)
        {
            // Only this container's direct children are searched.
            Transform c = Commands.Find(container).transform;
            for (int i = 0; i < c.childCount; i++)
            {
                // Only active Text components are checked; the row's index is added because rows
                // share one name, for example container/Row(Clone)[2].
                if (c.GetChild(i).GetComponentsInChildren<Text>(false).Any(t => t.text == label)) return container + "/" + c.GetChild(i).name + "[" + i + "]";
            }
            // A label with no row fails the test with the label in the message.
            throw new Exception("no row " + label + " under " + container);
        }

        /// <summary>The picker window's rows with these labels clicked, then done.</summary>
        private static void Choose(params string[] labels)
        {
            // Each row's OnClick is called directly, in the given order; naming one label twice
            // clicks it twice.
            foreach (string label in labels) Play.Run("call " + Row(Pick + "container", label) + " OnClick");
            // Done is clicked once, after every pick.
            Play.Run("click " + Pick + "doneButton");
        }

        /// <summary>Top bar category toggle on, then the palette group, then the brush.</summary>
        private static void Brush(string toggle, string group, string brush)
        {
            // A click on a toggle that is already on would turn it off, so it is clicked only when
            // off.
            if (!Play.Get<Toggle>(Bar + toggle).isOn) Play.Run("click " + Bar + toggle);
            // The group row's OnClick is called with true.
            Play.Run("call " + Row(Bar + "sideContainer", group) + " OnClick true");
            // The brush is picked from the subtype row that the chosen group fills.
            Play.Run("call " + Row(Bar + "subtypeContainer", brush) + " OnClick");
        }

        private static void Save(string prompt, string name)
        {
            // The prompt command opens the name window; the name is typed into its field and
            // confirmed.
            Play.Run(prompt, "set " + Prompt + "inputField " + name, "click " + Prompt + "doneButton");
        }

        private static WorldEditorBuildingView[] Views()
        {
            // Inactive views are left out, so removed buildings do not count.
            return WorldEditor.Instance.GetComponentsInChildren<WorldEditorBuildingView>(false);
        }

        private static string Cell(int building, int cell)
        {
            // Building index in sibling order, then the cell's index under that building.
            return "WorldEditor/WorldEditorBuildingView(Clone)[" + building + "]/WorldEditorCell[" + cell + "]";
        }

        // ------------------------------------------------------------------ create, load, save

        [Fact]
        public void LocationIsLoadedSavedAndLoadedBack()
        {
            // The load button opens the picker that Choose works on.
            Play.Run("click " + Bar + "loadLocationButton");
            Choose("level_1");
            Assert.Equal("level_1", WorldEditor.Instance.currentLocationSettings.key);

            // Saving under a new name writes the location, one file per building in a folder named
            // after it, and its main quest chain.
            Save("click " + Bar + "saveLocationButton", "ed_saved");

            var saved = (LocationSettings)Read(Data("LocationSettings/ed_saved.json"));
            // Saved buildings are named after the location with a running index.
            Assert.Equal(new[] { "ed_saved_building_0", "ed_saved_building_1", "ed_saved_building_2" }, saved.buildings);
            // level_1 keeps its three buildings at x 0, 5 and 10.
            Assert.Equal(new[] { 0f, 5f, 10f }, saved.buildingsPos);
            Assert.True(File.Exists(Data("BuildingSettings/ed_saved/ed_saved_building_2.json")));
            Assert.Equal("ed_saved_main_quest", Read(Data("EventChain/ed_saved/ed_saved_main_quest.json")).key);

            // A new location asks first; firstButton confirms, and the editor falls back to
            // default_location.
            Play.Run("click " + Bar + "newLocationButton", "click Canvas/ModalWindow/firstButton");
            Assert.Equal("default_location", WorldEditor.Instance.currentLocationSettings.key);
            Play.Run("click " + Bar + "loadLocationButton");
            Choose("ed_saved");
            Assert.Equal("ed_saved", WorldEditor.Instance.currentLocationSettings.key);
            // Loading the saved copy brings back all three building views.
            Assert.Equal(3, Views().Length);
        }

        [Fact]
        public void LocationSaveListsBuildingsFromLeftToRight()
        {
            Brush("buildingToggle", "General", "sb_small_1");
            // A click at x 7.5 places sb_small_1 between the buildings at 5 and 10, so three views
            // become four.
            Play.Run("mouse 7.5 0");
            Assert.Equal(4, Views().Length);

            Save("click " + Bar + "saveLocationButton", "ed_sorted");

            var saved = (LocationSettings)Read(Data("LocationSettings/ed_sorted.json"));
            // Positions are written in ascending order, so the new building comes third; its file
            // shows the two-cell width of sb_small_1.
            Assert.Equal(new[] { 0f, 5f, 7.5f, 10f }, saved.buildingsPos);
            Assert.Equal(2, ((BuildingSettings)Read(Data("BuildingSettings/ed_sorted/" + saved.buildings[2] + ".json"))).horizontalSize);
        }

        // ------------------------------------------------------------------ buildings and layout

        [Fact]
        public void BuildingIsPlacedPaintedDecoratedAndSavedAsPreset()
        {
            Brush("buildingToggle", "General", "sb_small_1");
            // Two clicks place two buildings, at x 20 and 25, making five views; the one at index
            // 4 is removed again.
            Play.Run("mouse 20 0", "mouse 25 0");
            Assert.Equal(5, Views().Length);
            Play.Run("call WorldEditor/WorldEditorBuildingView(Clone)[4] OnRemoveClicked");
            Assert.Equal(4, Views().Length);

            // The saved size of 3 shows that Expand 1 widens sb_small_1 by one cell from its width
            // of 2.
            Play.Run("call WorldEditor/WorldEditorBuildingView(Clone)[3] Expand 1");
            Brush("roomsToggle", "sell", "sell_room");
            // Sell rooms painted at cells 0 and 4 show in the saved cell list as room_cell at 0,
            // 1, 4 and 5.
            Play.Run("touch " + Cell(3, 0), "touch " + Cell(3, 4));
            Brush("charactersToggle", "player", "worker");
            Play.Run("touch " + Cell(3, 2), "touch " + Cell(3, 5));
            Brush("decorToggle", "Background", "bg_house_0");
            // Two background decor clicks give two entries in the sorting bar.
            Play.Run("mouse 20 1", "mouse 21 1");
            Assert.Equal(2, Commands.Find("Canvas/WorldEditorDecorSortingBar/container").transform.childCount);

            // The building's own save button names it; the file lands directly under
            // BuildingSettings and building 3 of the location then refers to it.
            Save("call WorldEditor/WorldEditorBuildingView(Clone)[3] OnSaveClicked", "ed_house");

            var house = (BuildingSettings)Read(Data("BuildingSettings/ed_house.json"));
            Assert.Equal(3, house.horizontalSize);
            Assert.Equal(new[] { "sell_room", "sell_room" }, house.layout.roomData.Select(r => r.key));
            Assert.Equal(new[] { "room_cell", "room_cell", "ground_cell", "ground_cell", "room_cell", "room_cell" }, house.layout.cellSettings.Select(c => c.key));
            Assert.Equal(3, house.characters.charData.Count);
            Assert.Equal(2, house.decor.decorId.Count);
            Assert.Equal("ed_house", WorldEditor.Instance.currentLocationSettings.buildings[3]);
        }

        [Fact]
        public void RoomThatDoesNotFitItsRowIsNotPainted()
        {
            Brush("roomsToggle", "sell", "sell_room");
            // The last cell of building 0's first row; the assertion below shows that a sell room
            // cannot be painted there.
            string last = Cell(0, Views()[0].GetBuildingSettings().horizontalSize - 1);
            // The cell's data object is kept so that Assert.Same can prove the touch replaced
            // nothing.
            Settings before = Play.Get<WorldEditorCell>(last).GetCellData();

            Play.Run("touch " + last);

            Assert.Same(before, Play.Get<WorldEditorCell>(last).GetCellData());
        }

        // ------------------------------------------------------------------ presets

        [Fact]
        public void RoomPresetIsSavedEditedAndRemoved()
        {
            string panel = Panels + "WorldEditorSellRoomContextPanel(Clone)";
            Brush("roomsToggle", "sell", "sell_room");
            // A default preset's name field reads READONLY.
            Assert.Equal("READONLY", Play.Text(panel + "/nameField"));
            // The favorite button saves a named copy, ed_sell.
            Save("click " + panel + "/favoriteButton", "ed_sell");
            // A default preset is not removed.
            Play.Run("call " + panel + " OnRemove");
            // OnRemove on the default preset leaves its file in place.
            Assert.True(File.Exists(Data("RoomData/sell_room.json")));

            // The toggle goes off, so Brush turns it back on and picks the new preset.
            Play.Run("click " + Bar + "roomsToggle");
            Brush("roomsToggle", "sell", "ed_sell");
            // Typing alone does not apply; OnCompleteInput commits the price.
            Play.Run("set " + panel + "/priceField/inputField 777", "call " + panel + "/priceField OnCompleteInput");
            // Deselecting the brush writes the edit.
            Play.Run("call " + Row(Bar + "subtypeContainer", "ed_sell") + " OnClick");
            // The file shows the committed 777.
            Assert.Equal(777, ((RoomData)Read(Data("RoomData/ed_sell.json"))).price);

            // The brush is picked again, removed, and the toggle is turned off.
            Play.Run("call " + Row(Bar + "subtypeContainer", "ed_sell") + " OnClick", "click " + panel + "/removeButton", "click " + Bar + "roomsToggle");

            Assert.False(File.Exists(Data("RoomData/ed_sell.json")));
            // Removal clears the database entry as well as the file.
            Assert.False(Database<RoomData>.GetInstance().HasItem("ed_sell"));
        }

        [Fact]
        public void CharacterPresetIsSavedFromAPlacedCharacterAndRemoved()
        {
            string panel = Panels + "WorldEditorEmployeeContextPanel(Clone)";
            Brush("charactersToggle", "player", "worker");
            Play.Run("touch " + Cell(0, 0), "click " + Bar + "charactersToggle");
            // The index of the last character view, which is the one just placed.
            int placed = Views()[0].GetComponentsInChildren<WorldEditorCharacterView>(false).Length - 1;
            Play.Run("touch WorldEditor/WorldEditorBuildingView(Clone)[0]/WorldEditorCharacterView(Clone)[" + placed + "]");
            Play.Run("set " + panel + "/hireValue/inputField 1234", "call " + panel + "/hireValue OnCompleteInput");
            Save("click " + panel + "/favoriteButton", "ed_worker");
            // The placed character's hire value is stored in the saved preset.
            Assert.Equal(1234, ((EmployeeData)Read(Data("CharacterData/ed_worker.json"))).hireValue);
            // The default worker entry still exists under its own key.
            Assert.Equal("worker", Database<CharacterData>.GetInstance().GetItem("worker").key);

            Brush("charactersToggle", "player", "ed_worker");
            Play.Run("click " + panel + "/removeButton", "click " + Bar + "charactersToggle");

            Assert.False(File.Exists(Data("CharacterData/ed_worker.json")));
        }

        [Fact]
        public void DefaultCharacterBrushIsSavedAsACopy()
        {
            string panel = Panels + "WorldEditorEmployeeContextPanel(Clone)";
            Brush("charactersToggle", "player", "worker");
            // The panel's OnSavePreset is called directly instead of through a button.
            Save("call " + panel + " OnSavePreset", "ed_worker2");
            Play.Run("click " + Bar + "charactersToggle");

            // The default stays in the palette beside its copy.
            Brush("charactersToggle", "player", "worker");
            Assert.Equal("READONLY", Play.Text(panel + "/nameField"));
        }

        [Fact]
        public void PanelClosesWithItsBrushWhenAnotherGroupIsChosen()
        {
            Brush("roomsToggle", "sell", "sell_room");
            // The frame lets the panel's closing take effect before it is checked.
            Play.Run("call " + Row(Bar + "sideContainer", "storage") + " OnClick true", "frames 1");

            Assert.False(Commands.Find(Panels + "WorldEditorSellRoomContextPanel(Clone)").activeInHierarchy);
        }

        // ------------------------------------------------------------------ location settings

        [Fact]
        public void LocationSettingsListsAndAIGangsAreEdited()
        {
            const string window = "Canvas/WorldEditorLocationSettingsWindow";
            // The money field is set and committed, then the room list picker opens.
            Play.Run("click " + Bar + "locationSettingsButton",
                "set " + window + "/initialMoney/inputField 5000", "call " + window + "/initialMoney OnCompleteInput",
                "call " + window + " OnSetupRoomListClicked");
            // The expected list at the end is this one with sell_room moved last.
            List<string> rooms = WorldEditor.Instance.currentLocationSettings.rooms;
            // The rooms listed already start chosen: a click drops one, another adds it back.
            Choose("sell_room", "sell_room");
            // The new gang is item [1]; item [0] is the one already there and is deleted before
            // applying.
            Play.Run("call " + window + " OnAddAI");
            string ai = window + "/aiContainer/WorldEditorAISettingsItem(Clone)[1]";
            Play.Run("call " + ai + " OnChangeMoney 9000", "call " + ai + " OnSelectCharacters");
            string gangster = Row(Pick + "container", "gangster_3");
            // The weight is committed on the picker row before the row is chosen.
            Play.Run("set " + gangster + "/weightField/inputField 2", "call " + gangster + " UpdateWeight");
            Choose("gangster_3");
            Play.Run("call " + window + "/aiContainer/WorldEditorAISettingsItem(Clone)[0] OnDelete", "click " + window + "/applyButton");

            LocationSettings settings = WorldEditor.Instance.currentLocationSettings;
            Assert.Equal(5000, settings.initialMoney);
            Assert.Equal(rooms.Where(r => r != "sell_room").Append("sell_room"), settings.rooms);
            // One gang is left: the added one.
            LocationAISettings gang = Assert.Single(settings.locationAISettings);
            Assert.Equal(9000, gang.maxMoney);
            Assert.Equal("gangster_3", Assert.Single(gang.aiCharacterSet).key);
            Assert.Equal(2f, gang.aiCharacterSet[0].weight);

            // Text that is not a number gives no money.
            Play.Run("click " + Bar + "locationSettingsButton", "set " + window + "/initialMoney/inputField lots", "click " + window + "/applyButton");
            // Non-numeric text applied through the apply button sets the money to 0.
            Assert.Equal(0, settings.initialMoney);
        }

        // ------------------------------------------------------------------ backgrounds

        [Fact]
        public void BackgroundIsCreatedLayeredAndSaved()
        {
            const string window = "Canvas/WorldEditorBackgroundSettingsWindow";
            string layer = window + "/backgroundLayerContainer/WorldEditorBackgroundLayerItem(Clone)";
            Play.Run("click " + Bar + "backgroundsToggle");
            // The location's weather, snow, then none again.
            Play.Run("set " + window + "/weatherDropdown 2", "call " + window + "/citizenCount OnCompleteInput");
            Assert.NotNull(Camera.main.transform.Find("Fx_Snow(Clone)"));
            Play.Run("set " + window + "/weatherDropdown 0", "call " + window + "/citizenCount OnCompleteInput");
            // A default background is not removed (no question is asked).
            Play.Run("call " + window + " OnRemoveBackgrounClicked");
            // Removing a default background opens no modal.
            Assert.False(Commands.Find("Canvas/ModalWindow").activeSelf);

            // New background named ed_bg through the name prompt.
            Save("call " + window + " OnNewBackgroundClicked", "ed_bg");
            // The layer adds, renames, moves, duplicate and removal end with the saved order near,
            // far checked below.
            Play.Run("call " + window + " OnAddLayerClicked", "call " + window + " OnAddLayerClicked",
                "call " + layer + "[0] OnChangeName far", "call " + layer + "[1] OnChangeName near",
                "call " + layer + "[1] OnMoveUp", "call " + layer + "[0] OnDuplicate", "call " + layer + "[2] OnMoveDown",
                "call " + layer + "[0] OnRemoveClicked", "call " + window + " OnSetupCitizenListClicked");
            Choose("citizen");
            // Writes the background's file.
            Play.Run("click " + window + "/saveButton");

            var saved = (LocationBackgroundSettings)Read(Data("LocationBackgroundSettings/ed_bg.json"));
            Assert.Equal(new[] { "near", "far" }, saved.layers.Select(l => l.key));
            Assert.Equal(new[] { "citizen" }, saved.citizens);

            // Set on the location and removed, it stays removed when the window closes saving.
            Play.Run("call " + window + " SetAsCurrent", "call " + window + " OnRemoveBackgrounClicked", "click Canvas/ModalWindow/firstButton",
                "call " + window + " CloseBackgroundSettingsWindow", "click Canvas/ModalWindow/firstButton");
            Assert.False(File.Exists(Data("LocationBackgroundSettings/ed_bg.json")));
        }

        // ------------------------------------------------------------------ event chains

        [Fact]
        public void MainQuestNodesAreEditedAndSaved()
        {
            const string window = "Canvas/WorldEditorEventChainSetupWindow";
            const string picker = window + "/eventDetailsActionPicker ";
            // Row [1]'s Stub node is selected for editing.
            Play.Run("click " + Bar + "eventsToggle", "call " + window + "/rowsList/EventChainRow(Clone)[1]/Stub OnSelect");
            // The picker's option index is the key's position in the EventObject database.
            int wait = Database<EventObject>.GetInstance().GetAllKeys().IndexOf("Wait");
            Play.Run("set " + picker + wait, "set " + picker + "0");
            // The details label names the chosen node type.
            Assert.Equal("Wait", Play.Text(window + "/eventDetailsLabel"));
            // A delay that is no number does not keep the wait's own fields from applying.
            Play.Run("set " + window + "/paramsParent/EventObjectWaitDetailPanel(Clone)/wait/inputField x",
                "set " + window + "/paramsParent/EventObjectWaitDetailPanel(Clone)/timeField/inputField 2",
                "call " + window + "/paramsParent/EventObjectWaitDetailPanel(Clone)/timeField OnCompleteInput");
            Play.Run("set " + window + "/paramsParent/EventObjectWaitDetailPanel(Clone)/wait/inputField 3",
                "call " + window + "/paramsParent/EventObjectWaitDetailPanel(Clone)/wait OnCompleteInput",
                "call " + window + " OnInsertAbove", "call " + window + " ZoomIn");
            // One ZoomIn scales the rows to 1.25.
            Assert.Equal(1.25f, Commands.Find(window + "/rowsList").transform.localScale.x);
            // The main quest is not removed (no question is asked).
            Play.Run("call " + window + " OnRemoveEventChainClicked");
            Assert.False(Commands.Find("Canvas/ModalWindow").activeSelf);
            Play.Run("click " + window + "/saveButton");

            // The saved file is read as raw JSON to check the node tree.
            JObject root = JObject.Parse(File.ReadAllText(Data("EventChain/default_location/default_location_main_quest.json")));
            // The inserted node is the root's second exit, and the edited Wait node is its child.
            JToken inserted = root["rootNode"]["exitNodes"][1];
            Assert.Equal("Wait", (string)inserted["key"]);
            Assert.Equal("Wait", (string)inserted["exitNodes"][0]["key"]);
            Assert.Equal(3f, (float)inserted["exitNodes"][0]["wait"]);
            Assert.Equal(2.0, (double)inserted["exitNodes"][0]["time"]);
        }

        [Fact]
        public void EveryNodeTypeOpensAndAppliesItsDetailPanel()
        {
            const string window = "Canvas/WorldEditorEventChainSetupWindow";
            Play.Run("click " + Bar + "eventsToggle", "call " + window + "/rowsList/EventChainRow(Clone)[1]/Stub OnSelect");
            List<string> keys = Database<EventObject>.GetInstance().GetAllKeys();
            int panels = 0;
            // Starts at 1, so picker option 0 is never checked.
            for (int i = 1; i < keys.Count; i++)
            {
                Play.Run("set " + window + "/eventDetailsActionPicker " + i);
                Assert.Equal(keys[i], Play.Text(window + "/eventDetailsLabel"));
                // A level clones its chain as it starts.
                Database<EventChain>.GetInstance().GetItem(WorldEditor.Instance.currentLocationSettings.mainQuest).Clone();
                // Only active detail panels under paramsParent count.
                EventObjectDetailPanel panel = Commands.Find(window + "/paramsParent").GetComponentsInChildren<EventObjectDetailPanel>(false).FirstOrDefault();
                if (panel == null) continue;
                Play.Run("call " + Commands.PathOf(panel.gameObject) + " OnApply");
                panels++;
            }
            // Only LaunchRandomEvent has no panel.
            Assert.Equal(keys.Count - 2, panels);
        }

        [Fact]
        public void LocationBoundChainsAndBuildingsAreLeftOutOfTheLists()
        {
            const string window = "Canvas/WorldEditorEventChainSetupWindow";
            Play.Run("click " + Bar + "eventsToggle");
            // print returns the list's visible text for the Contains checks.
            string chains = Play.Run("print " + window + "/eventChainListGo");
            Assert.Contains("rand_cash", chains);
            Assert.DoesNotContain("main_quest", chains);
            Assert.DoesNotContain("sandbox_random_day", chains);

            // Closing asks whether to save; secondButton declines.
            Play.Run("click " + window + "/closeButton", "click Canvas/ModalWindow/secondButton");
            Brush("buildingToggle", "General", "sb_main_1");
            // A location-bound building is absent from the brush list.
            Assert.DoesNotContain("level_1_building_0", Play.Run("print " + Bar + "subtypeContainer"));
        }

        [Fact]
        public void NewChainIsSavedUnderItsOwnName()
        {
            const string window = "Canvas/WorldEditorEventChainSetupWindow";
            // Kept so that saving the new chain can be shown not to touch the main quest file.
            string quest = File.ReadAllText(Data("EventChain/default_location/default_location_main_quest.json"));
            Play.Run("click " + Bar + "eventsToggle");

            Save("call " + window + " OnNewEventChainClicked", "ed_chain");
            Play.Run("click " + window + "/saveButton");

            // The new chain is written directly under EventChain under its own key.
            Assert.Equal("ed_chain", Read(Data("EventChain/ed_chain.json")).key);
            Assert.Equal(quest, File.ReadAllText(Data("EventChain/default_location/default_location_main_quest.json")));

            // Removed, it stays removed when the window saves.
            Play.Run("call " + window + " OnRemoveEventChainClicked", "click Canvas/ModalWindow/firstButton", "click " + window + "/saveButton");
            // After removal and a save, the file is gone.
            Assert.False(File.Exists(Data("EventChain/ed_chain.json")));
        }

        [Fact]
        public void SelectedNodeMovesAmongItsParentsExits()
        {
            const string window = "Canvas/WorldEditorEventChainSetupWindow";
            const string row = window + "/rowsList/EventChainRow(Clone)[1]";
            // The names of the row's first two children, in sibling order.
            Func<string[]> shown = () => Enumerable.Range(0, 2).Select(i => Commands.Find(row).transform.GetChild(i).name).ToArray();
            // Moving Stub up puts it first; the frame lets the row rebuild.
            Play.Run("click " + Bar + "eventsToggle", "call " + row + "/Stub OnSelect", "call " + window + " OnMoveUpSelected", "frames 1");
            Assert.Equal(new[] { "Stub", "Track" }, shown());

            Play.Run("call " + window + " OnMoveDownSelected", "frames 1");
            Assert.Equal(new[] { "Track", "Stub" }, shown());
        }

        // ------------------------------------------------------------------ play-test

        [Fact]
        public void PlayTestRunsTheLayoutAndComesBackToTheOrigin()
        {
            Play.Run("click " + Bar + "loadLocationButton");
            Choose("level_1");
            // Saved, then a building removed unsaved: the edit is played and comes back.
            Save("click " + Bar + "saveLocationButton", "ed_played");
            // Building 2 is removed after the save, so the play-test runs the unsaved layout.
            Play.Run("call WorldEditor/WorldEditorBuildingView(Clone)[2] OnRemoveClicked", "frames 1");
            Play.Run("click " + Bar + "playButton", "seconds 1");

            // A play-test runs a location keyed playTest.
            Assert.Equal("playTest", Location.Instance.currentLocationSettings.key);
            Assert.Equal(2, Location.Instance.layout.GetBuildingViews().Length);
            // The play-test location is written under the save folder rather than StreamingAssets.
            Assert.True(File.Exists(Path.Combine(Play.SaveDir, "Data", "LocationSettings", "playTest.json")));

            Play.Run("click HUD/TopPanel/backToEdior", "seconds 1");
            // The editor comes back with the saved location and the unsaved removal still in
            // place.
            Assert.Equal("ed_played", WorldEditor.Instance.currentLocationSettings.key);
            Assert.Equal(2, Views().Length);
            // The location saved before the play-test keeps its key.
            Assert.Equal("ed_played", Database<LocationSettings>.GetInstance().GetItem("ed_played").key);

            // A level not started from the editor has no way back to it.
            Play.Scene(Boot.GameScene);
            // Started outside the editor, the level hides the back button.
            Assert.False(Commands.Find("HUD/TopPanel/backToEdior").activeInHierarchy);
        }

        [Fact]
        public void PlayTestClockRunsAfterTheChainWindowClosedUnsaved()
        {
            // From a level's pause window, so the level's clock is there to freeze; then a new
            // location, which opens with no dialog.
            Play.Scene(Boot.GameScene);
            // The level is paused, the editor opened, a new location confirmed, the events window
            // opened and closed without saving, and the play-test run for three seconds.
            Play.Run("click HUD/TopPanel/pauseButton", "click Canvas/PauseWindow/editorButton", "seconds 1",
                "click " + Bar + "newLocationButton", "click Canvas/ModalWindow/firstButton",
                "click " + Bar + "eventsToggle", "click Canvas/WorldEditorEventChainSetupWindow/closeButton",
                "click Canvas/ModalWindow/secondButton", "click " + Bar + "playButton", "seconds 3");

            // A minutes label past 00 shows that the clock is running.
            Assert.NotEqual("00", Play.Text("HUD/TopPanel/minutesLabel"));
        }

        // ------------------------------------------------------------------ refresh

        [Fact]
        public void RefreshPutsPresetRoomsBackButKeepsStorages()
        {
            // Every active cell of building 0, in order; a cell's index in this array is its index
            // in Cell.
            WorldEditorCell[] cells = Views()[0].GetComponentsInChildren<WorldEditorCell>(false);
            foreach (Type type in new[] { typeof(SellRoomData), typeof(StorageRoomData) })
            {
                string panel = Panels + (type == typeof(SellRoomData) ? "WorldEditorSellRoomContextPanel(Clone)" : "WorldEditorStorageRoomContextPanel(Clone)");
                // The first cell holding each room type gets price 999.
                Play.Run("touch " + Cell(0, Array.FindIndex(cells, c => c.GetCellData().GetType() == type)),
                    "set " + panel + "/priceField/inputField 999", "call " + panel + "/priceField OnCompleteInput");
            }
            // The building is saved as ed_refresh so that the refresh results can be read from its
            // file.
            Save("call WorldEditor/WorldEditorBuildingView(Clone)[0] OnSaveClicked", "ed_refresh");
            // "No" leaves the buildings as they are.
            Play.Run("click " + Bar + "refreshDataButton", "click Canvas/ModalWindow/secondButton");
            // After No, the sell rooms in the file keep 999.
            Assert.All(((BuildingSettings)Read(Data("BuildingSettings/ed_refresh.json"))).layout.roomData.Where(r => r is SellRoomData), r => Assert.Equal(999, r.price));

            // Yes runs the refresh.
            Play.Run("click " + Bar + "refreshDataButton", "click Canvas/ModalWindow/firstButton");

            List<RoomData> rooms = ((BuildingSettings)Read(Data("BuildingSettings/ed_refresh.json"))).layout.roomData;
            // The sell room takes its database preset's price again.
            Assert.Equal(Database<RoomData>.GetInstance().GetItem("sell_room").price, rooms.First(r => r is SellRoomData).price);
            // The storage room keeps its 999.
            Assert.Equal(999, rooms.First(r => r is StorageRoomData).price);
        }

        // ------------------------------------------------------------------ dialog editor

        [Fact]
        public void DialogEditorShowsDialogsAndCreatesNewOne()
        {
            const string window = "Canvas/DialogEditorWindow/";
            // The second dialog and second language are picked.
            Play.Run("click " + Bar + "dialogEditorButton", "set " + window + "_dialogSelection 1", "set " + window + "_langSelection 1");
            // The id of the language selected above.
            string id = LocalizationManager.Instance.GetSupportedLanguages()[1];
            string shown = Play.Get<InputField>(window + "_dialogTextView").text;
            Assert.Equal(DialogManager.Instance.GetDialogContent(DialogManager.Instance.GetDialogIDs()[1], id), shown);
            Assert.False(string.IsNullOrEmpty(shown));

            // Without an id nothing is created.
            Play.Run("click " + window + "_newButton");
            // A compiled-only dg_ed_02 in English, with no .ink, is used by the last check.
            File.WriteAllText(Path.Combine(Assets, "Dialogs", "English", "dg_ed_02.json"), "{}");
            // With an id given, the button creates the dialog.
            Play.Run("set " + window + "_newDialogId dg_ed_01", "click " + window + "_newButton");
            Assert.True(File.Exists(Path.Combine(Assets, "Dialogs", id, "dg_ed_01.ink")));
            // Only one file is made, the .ink in the selected language.
            Assert.Equal(new[] { "dg_ed_01.ink" }, Directory.GetFiles(Path.Combine(Assets, "Dialogs"), "dg_ed_01*", SearchOption.AllDirectories).Select(Path.GetFileName));

            // Save runs the compile step (here `pwd`) and shows what it printed.
            Play.Run("click " + window + "_saveButton");
            // Waits up to 500 polls of 10 ms while the text still reads 1.
            for (int i = 0; i < 500 && Play.Text(window + "_text") == "1"; i++)
            {
                System.Threading.Thread.Sleep(10);
                Play.Run("frames 1");
            }
            // The text shown must equal what the compile step wrote to outputto.txt.
            Assert.Equal(File.ReadAllText(Path.Combine(Assets, "outputto.txt")), Play.Text(window + "_text"));

            // A dialog compiled to .json with no .ink in that language shows no text.
            int english = Array.IndexOf(LocalizationManager.Instance.GetSupportedLanguages(), "English");
            // 1 - english moves to the other of the first two languages, so the switch back to
            // English reloads the text for dg_ed_02.
            Play.Run("set " + window + "_langSelection " + (1 - english),
                "set " + window + "_dialogSelection " + Array.IndexOf(DialogManager.Instance.GetDialogIDs(), "dg_ed_02"), "set " + window + "_langSelection " + english);
            // With only a .json for that dialog, the view stays empty.
            Assert.Equal("", Play.Get<InputField>(window + "_dialogTextView").text);
        }
    }
}
