/*
 * Drives the game end to end through Play's scripted commands (load a scene, click, touch, press
 * keys, let seconds or frames pass, print a UI subtree), then asserts on the singletons the game
 * exposes: Wallet, Location, EventManager, StreamedSaves, UIManager and the rest. Level boots the
 * main scene and starts a level the way the menu does. RunChain registers a hand-built event chain
 * and enters a clone of it at once, so effects with no delay can be checked straight after the
 * call. Node wires a node's exits so whole chains nest as one expression. The game state is
 * global, so every test first loads a scene before it relies on it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using Torretix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The level's flow: event chains, dialogs, notifications, win and fail, save and load, pause
    /// and time, navigation.
    /// </summary>
    public class LevelFlowTests : FailsOnThrow
    {
        /// <summary>A fresh boot, then the main menu starts the location as the level list does.</summary>
        private static void Level(string key)
        {
            // The main scene is loaded first so each level starts from a fresh menu. The
            // one-second wait lets the location finish loading before the key is checked. An
            // unknown or wrong key therefore fails here, not in a later assertion.
            Play.Scene(Boot.MainScene);
            Play.Run("call Canvas/MainMenuScreen LoadLevel " + key, "seconds 1");
            Assert.Equal(key, Location.Instance.currentLocationSettings.key);
        }

        /// <summary>
        /// Fetches the single window instance of type T from UIManager and asks UIManager whether
        /// that instance is open.
        /// </summary>
        private static bool IsOpen<T>() where T : Window
        {
            return UIManager.Instance.IsWindowOpen(UIManager.Instance.GetWindow<T>());
        }

        /// <summary>
        /// Returns the printed text of the whole notification container, so a Contains check
        /// matches a notification's shown text wherever it sits among the others.
        /// </summary>
        private static string Notifications()
        {
            return Play.Run("print Canvas/NotificationPanel/container");
        }

        /// <summary>
        /// Path of the save that Location writes under Play's save directory. The save tests check
        /// whether this file exists and what it contains.
        /// </summary>
        private static string SaveFile
        {
            get { return System.IO.Path.Combine(Play.SaveDir, "Saves", "save.json"); }
        }

        /// <summary>
        /// Counts GroundCell components under the main building's view, inactive ones included, so
        /// a cell that is dug out shows up as one fewer.
        /// </summary>
        private static int GroundCells()
        {
            return Location.Instance.layout.GetBuildingView(Location.Instance.layout.GetMainBuilding()).GetComponentsInChildren<GroundCell>(true).Length;
        }

        /// <summary>A node with its exits linked in order.</summary>
        private static T Node<T>(T node, params EventObject[] exits) where T : EventObject
        {
            // Exit i of the node gets the i-th argument, so the order of arguments decides the
            // branch, e.g. OnYes before OnNo. The node's own exitNodes array must already have
            // that many slots. Returning the node lets chains be written inside-out as nested
            // calls.
            for (int i = 0; i < exits.Length; i++) node.exitNodes[i] = exits[i];
            return node;
        }

        /// <summary>A chain added to the database and entered as the level enters its main quest.</summary>
        private static void RunChain(string key, EventObject root)
        {
            // The key also names the chain that OnPreEnter starts. Every test key begins with
            // "lf_", which lets one test find its own nodes among the active ones. Only a clone is
            // entered, so the registered chain stays as built.
            Database<EventChain>.GetInstance().Add(new EventChain { key = key, rootNode = root }, true);
            Database<EventChain>.GetInstance().GetItem(key).Clone().OnPreEnter(key);
        }

        // ------------------------------------------------------------------ event chains

        [Fact]
        public void Level1MainQuestWalksDialogLockTasksMoneyAndCheckToTheWin()
        {
            // Level 1 opens with the plot dialog and with digging locked. Finishing the dialog
            // unlocks digging and gives the first task.
            Level("level_1");
            Assert.True(IsOpen<PlotDialogWindow>());
            // The quest closes digging for the intro.
            Assert.False(LockManager.Instance.GetLockState("FuncDigging"));

            // Three "next" clicks go through the intro's pages; the second of wait closes the
            // window.
            Play.Run("click Canvas/PlotDialogWindow/nextButton", "click Canvas/PlotDialogWindow/nextButton",
                "click Canvas/PlotDialogWindow/nextButton", "seconds 1");
            Assert.False(IsOpen<PlotDialogWindow>());
            Assert.True(LockManager.Instance.GetLockState("FuncDigging"));
            Assert.Contains("Dig out a cell", Notifications());

            // Digging a cell (20 a row deep) ends the task; the notification exits at once into +500
            // and the selling task.
            Play.Run("touch Location/BuildingView(Clone)/GroundCell/groundCell(Clone)", "click Canvas/RoomActionButton", "seconds 4");
            // With 2000 to start, a dig costing 20 to 100 depending on the row, and +500 reward,
            // the balance must fall between 2400 and 2480.
            Assert.InRange(Wallet.Instance.Money, 2000 - 100 + 500, 2000 - 20 + 500);
            string said = Notifications();
            Assert.Contains("Well dug!", said);
            // The selling task starts counted at zero out of three sales.
            Assert.Contains("0 / 3", said);

            // A seller sent to make Green: the sell room sells it to the junkies.
            Play.Run("touch Location/BuildingView(Clone)/CharacterView(Clone)[1]",
                "touch Location/BuildingView(Clone)/production_green", "seconds 300");
            // 300 seconds give the seller time for three sales. An empty list of active nodes
            // shows the main quest ran to its end, not just that the window opened.
            Assert.True(StatisticsTracker.GetEventOccurancies("sell_any") >= 3);
            Assert.True(IsOpen<EndLevelWinWindow>());
            Assert.Empty(EventManager.Instance.data.activeEventObjects);
        }

        [Fact]
        public void ChainOfEveryEffectNodeRunsEachAfterTheOther()
        {
            // Boots the game scene directly, without the menu's level selection.
            Play.Scene(Boot.GameScene);
            // Gives the Instantiate node further down a prefab to find under the name it asks for.
            Resources.Register("Prefabs/lf_marker", Start.Scenes.Kit.Prefab("lf_marker"));
            // The nested chain that the EventChain node runs: a tip, then a stub that ends it.
            Database<EventChain>.GetInstance().Add(new EventChain { key = "lf_nested",
                rootNode = Node(new EventObjectShowTip { tipId = "ui_help" }, new EventObjectStub()) }, true);
            // The only random event set below. Its +100 is the single money change the whole chain
            // makes.
            Database<EventChain>.GetInstance().Add(new EventChain { key = "lf_random",
                rootNode = Node(new EventObjectChangeMoney { amount = 100 }, new EventObjectStub()) }, true);
            // Baselines taken before the chain runs, so each effect is checked as a difference.
            int money = Wallet.Instance.Money;
            int trucks = TruckManager.Instance.GetDeliveryTruckViews().Count;
            Building home = Location.Instance.layout.GetMainBuilding();
            int green = home.storageManager.GetCount(StoragableType.Green);
            // An attack delay of 9 is distinct enough to show that the ChangeAISettings node
            // replaced fraction 0's settings.
            var ai = new LocationAISettings { key = "lf_ai", attackDelay = 9f,
                aiCharacterSet = new List<WeightedSettings> { new WeightedSettings("gangster_2", 1) } };

            // A wait, then a fork into two branches. The first branch adds two knives, one product
            // of the first kind, experience, then fires a worker. The second branch sets and
            // launches the random event, runs the nested chain, instantiates the marker, spawns a
            // bruiser and a truck, and changes the AI settings. Each node runs only after the one
            // before it.
            RunChain("lf_nodes", Node(new EventObjectWait { time = 0.02 }, Node(new EventObjectFork(),
                Node(new EventObjectChangeInventory { items = new List<WeightedSettings> { new WeightedSettings("knife", 2) } },
                    Node(new EventObjectChangeProductStorage { products = new[] { 1, 0, 0, 0 } },
                        Node(new EventObjectAddExp { characterKey = "worker", skill = "damage", expAmount = 1000 },
                            Node(new EventObjectFireCharacter { characterKey = "worker" }, new EventObjectStub())))),
                Node(new EventObjectSetRandomEvents { randomEventsSet = new List<WeightedSettings> { new WeightedSettings("lf_random", 2) } },
                    Node(new EventObjectLaunchRandomEvent(),
                        Node(new EventObjectEventChain { eventChainKey = "lf_nested" },
                            Node(new EventObjectInstantiate { prefabName = "lf_marker" },
                                Node(new EventObjectSpawnCharacter { raidTargetType = RaidTargetType.RandomPlayer, characters = new[] { "bruiser" } },
                                    Node(new EventObjectSpawnTruck { raidTargetType = RaidTargetType.RandomPlayer, trucks = new[] { "delivery_truck" } },
                                        Node(new EventObjectChangeAISettings { fraction = 0, newAISettings = ai }, new EventObjectStub()))))))))));

            // At one second the wait has not run out, so the money is unchanged; by three seconds
            // both branches have finished.
            Play.Run("seconds 1");
            Assert.Equal(money, Wallet.Instance.Money);
            Play.Run("seconds 2");

            Assert.Equal(2, CharacterItemManager.Instance.items["knife"]);
            // Products {1, 0, 0, 0} add one to the first product type, which is Green here.
            Assert.Equal(green + 1, home.storageManager.GetCount(StoragableType.Green));
            Assert.Equal(money + 100, Wallet.Instance.Money);
            // After the launch, the one random event left has weight 0.
            Assert.Equal(0f, EventManager.Instance.data.randomEvents.Single().weight);
            Assert.NotNull(Commands.Find("lf_marker(Clone)"));
            // 1000 experience in damage is recorded as exactly one damage-level event for the
            // worker.
            Assert.Equal(1, StatisticsTracker.GetEventOccurancies("worker_level_damage"));
            // One of the two workers fired, a bruiser spawned in the player's building.
            Assert.Single(EmployeeManager.Instance.GetEmployees(e => e.key == "worker"));
            Assert.Single(EmployeeManager.Instance.GetEmployees(e => e.key == "bruiser"));
            // Also checks that the spawned delivery truck was added to the truck manager's views.
            Assert.Equal(trucks + 1, TruckManager.Instance.GetDeliveryTruckViews().Count);
            Assert.Equal(9f, Location.Instance.currentLocationSettings.locationAISettings[0].attackDelay);

            // A change of AI settings may leave its exit unconnected; such a chain still runs.
            RunChain("lf_open", new EventObjectChangeAISettings { fraction = 0,
                newAISettings = new LocationAISettings { key = "lf_ai_open", attackDelay = 5f, aiCharacterSet = ai.aiCharacterSet } });
            Play.Run("seconds 1");
            // Leaving the exit open does not stop the node's own effect from being applied.
            Assert.Equal(5f, Location.Instance.currentLocationSettings.locationAISettings[0].attackDelay);
        }

        [Fact]
        public void BranchingNodesLeaveByTheExitOfTheirOutcome()
        {
            // Each node here uses a different exit and a different sum of money, so the final
            // balance shows which exits were taken.
            Play.Scene(Boot.GameScene);
            // The level's own notice goes on click.
            Play.Run("click Canvas/NotificationPanel/container/BasicNotification(Clone)/interactionObject", "frames 2");
            Assert.DoesNotContain("Build, hire", Notifications());
            int money = Wallet.Instance.Money;
            // Sets the tracked count to 3, the value the Check node compares with 5.
            StatisticsTracker.TrackEvent("lf_count", 3);

            // 3 is not more than 5: OnNo. A missing prefab is only logged.
            RunChain("lf_check", Node(new EventObjectCheck { trackedEventName = "lf_count", trackedEventVal = 5, tts = TaskTrackingStrategy.More },
                Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub()),
                Node(new EventObjectInstantiate { prefabName = "no_such_prefab" },
                    Node(new EventObjectChangeMoney { amount = 1 }, new EventObjectStub()))));
            // A timed task nobody does runs out: OnTimeOver, its task notification goes.
            RunChain("lf_track", Node(new EventObjectTrack { taskName = "task_dig_out", trackedEventName = "lf_never", trackedEventVal = 1,
                    taskTrackingStrategy = TaskTrackingStrategy.MoreOrEqual, useTime = true, time = 0.01f },
                Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub()),
                Node(new EventObjectChangeMoney { amount = 10 }, new EventObjectStub())));
            // A clicked notification: OnClick.
            RunChain("lf_note", Node(new EventObjectShowNotification { text = "nt_task_dig_done" },
                Node(new EventObjectChangeMoney { amount = 100 }, new EventObjectStub()),
                Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub())));
            // A waiting node killed by its description never goes on.
            RunChain("lf_wait", Node(new EventObjectWait { time = 0.01, description = "lf_wait" },
                Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub())));
            // Removing the active node by its description stops the wait before it can take its
            // +1000 exit.
            RunChain("lf_kill", Node(new EventObjectRemoveActiveNode { nodeKey = "lf_wait" }, new EventObjectStub()));
            // Only the Check's OnNo branch, +1, has run synchronously so far.
            Assert.Equal(money + 1, Wallet.Instance.Money);
            // The Track node's task shows its notification while it is running.
            Assert.Contains("Dig out a cell", Notifications());

            // Clicks the chains' notification, then waits long enough for the 0.01 time limit of
            // the Track to pass.
            Play.Run("click Canvas/NotificationPanel/container/BasicNotification(Clone)/interactionObject", "seconds 3");

            // 1 from the Check's OnNo, 10 from the Track timing out, and 100 from the clicked
            // notification give 111. Every 1000 exit stayed untaken.
            Assert.Equal(money + 111, Wallet.Instance.Money);
            Assert.DoesNotContain("Dig out a cell", Notifications());
            // No node from these chains is left active, the killed wait included.
            Assert.DoesNotContain(EventManager.Instance.data.activeEventObjects, o => o.eventChainKeyTag.StartsWith("lf_"));
        }

        // ------------------------------------------------------------------ dialogs

        [Fact]
        public void DialogNodeGoesOnByTheChosenEndingOfADialogThatWaitedItsTurn()
        {
            // This first load only prepares the streaming assets, which are read by the second
            // load inside the try.
            Play.Scene(Boot.GameScene);
            // A portrait in the streaming assets, and a dialog whose type has no window.
            string portraits = Path.Combine(Application.streamingAssetsPath, "StoryCharacters");
            string memo = Path.Combine(Application.streamingAssetsPath, "Dialogs", "English", "lf_memo.json");
            Directory.CreateDirectory(portraits);
            // An empty png is enough for the portrait to be registered under its file name.
            File.WriteAllBytes(Path.Combine(portraits, "lf_boss.png"), new byte[0]);
            // A dialog file that has only a "memo" tag.
            File.WriteAllText(memo, "{ \"tags\": [\"memo\"] }");
            try
            {
                // The scene is reloaded so the new files are read when the game boots.
                Play.Scene(Boot.GameScene);
                Play.Run("call Canvas/DialogManager StartDialog lf_memo");
            }
            finally
            {
                // The files are removed even if the load throws, so the streaming assets are left
                // as they were for other tests.
                Directory.Delete(portraits, true);
                File.Delete(memo);
            }
            // The portrait was registered as a NamedSprite under its file name without the
            // extension.
            Assert.True(Database<NamedSprite>.GetInstance().HasItem("lf_boss"));
            int money = Wallet.Instance.Money;
            // The plot dialog is started before the chain's phone dialog, so the phone dialog has
            // to wait its turn.
            Play.Run("call Canvas/DialogManager StartDialog dg_intro_01");
            // Exit names pair with exit nodes by index: "accept" leads to +1000 and "decline" to
            // +2. The exits are assigned directly here instead of through Node.
            RunChain("lf_dialog", new EventObjectShowDialog { dialogId = "dg_call_01", exitNamesArray = new[] { "accept", "decline" },
                exitNodes = new EventObject[] { Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub()),
                    Node(new EventObjectChangeMoney { amount = 2 }, new EventObjectStub()) } });
            // An unknown id is started as well, to show it does not block or open anything.
            Play.Run("call Canvas/DialogManager StartDialog no_such_dialog", "frames 2");
            // The "plot" tag opened the plot window; the phone dialog waits for it to end.
            Assert.True(IsOpen<PlotDialogWindow>());
            Assert.False(IsOpen<PhoneDialogWindow>());

            Play.Run("click Canvas/PlotDialogWindow/nextButton", "click Canvas/PlotDialogWindow/nextButton",
                "click Canvas/PlotDialogWindow/nextButton", "seconds 1");
            // Closing the plot dialog lets the queued phone dialog open.
            Assert.True(IsOpen<PhoneDialogWindow>());
            // testButton advances the phone chat until its choices show.
            string said = Play.Run("click Canvas/PhoneDialogWindow/testButton", "print Canvas/PhoneDialogWindow/choicesContent");
            Assert.Contains("No, thanks.", said);
            // The first choice is clicked; the +1000 below shows it led to the "accept" ending.
            Play.Run("click Canvas/PhoneDialogWindow/choicesContent/ChatChoice(Clone)/button",
                "click Canvas/PhoneDialogWindow/testButton", "click Canvas/PhoneDialogWindow/testButton", "seconds 1");

            Assert.Equal(money + 1000, Wallet.Instance.Money);
            // The unknown id was never queued; the level's clock runs again.
            Assert.False(UIManager.Instance.IsAnyWindowOpen());
            // The time scale is back to 1 once no dialog holds the game.
            Assert.Equal(1f, Time.timeScale);

            // A line that types itself out shows one more letter each letterPause (0.2 s).
            AutoTypeText typer = new GameObject("line").AddComponent<AutoTypeText>();
            typer.SetText("abc", true);
            // 0.3 s is more than one 0.2 s pause but less than two, and only the first letter is
            // shown, so the first letter appears after a pause, not at once.
            Play.Run("seconds 0.3");
            Assert.Equal("a", typer.GetComponent<UnityEngine.UI.Text>().text);
        }

        // ------------------------------------------------------------------ win and fail

        [Fact]
        public void WinShowsTheStatsMarksTheLevelDoneAndLoadsTheNext()
        {
            Level("level_1");
            // Skipping the plot dialog clears the screen for the end window.
            Play.Run("click Canvas/PlotDialogWindow/skipButton", "seconds 1");
            // Four Green sales recorded, for the win window's stats to show.
            StatisticsTracker.TrackEvent("sell_Green", 4);

            RunChain("lf_win", new EventObjectEndLevel { isWin = true });

            Assert.True(IsOpen<EndLevelWinWindow>());
            string said = Play.Run("print Canvas/EndLevelWinWindow");
            Assert.Contains("keyLabel: Days played", said);
            // The label row is followed by its value row. Carriage returns are removed so the
            // check does not depend on line endings.
            Assert.Contains("keyLabel: Green sold\nCanvas/EndLevelWinWindow/panelStatsAnchor/PanelStats(Clone)/PanelStatsEntry(Clone)/valueLabel: 4", said.Replace("\r", ""));
            Assert.Contains("nextLevelLabel: Next level", said);
            // A won level hides the restart button.
            Assert.False(Commands.Find("Canvas/EndLevelWinWindow/restartButton").activeInHierarchy);
            // Winning marks the level as done both in StreamedSaves and in save.json, where the
            // value is written as the string "true".
            Assert.True(StreamedSaves.Get<bool>("level_1"));
            Assert.Contains("\"level_1\": \"true\"", System.IO.File.ReadAllText(SaveFile));

            // The next-level button loads level_2 and puts the time scale back to 1.
            Play.Run("click Canvas/EndLevelWinWindow/nextLevelButton", "seconds 1");
            Assert.Equal("level_2", Location.Instance.currentLocationSettings.key);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void LastLevelHasNoNextAndAFailRestartsTheLevel()
        {
            Level("level_2");
            // The pause saves the level (at most one save in 5 s), which Continue would bring back.
            Play.Run("seconds 4.5", "key Start", "frames 2", "key Start", "frames 2");
            // The pause save stored the location's settings, which is what Continue reads back.
            Assert.True(StreamedSaves.HasKey("LocationSettings"));
            RunChain("lf_win", new EventObjectEndLevel { isWin = true });
            Assert.True(IsOpen<EndLevelWinWindow>());
            // level_2 has no next level, so the button is hidden.
            Assert.False(Commands.Find("Canvas/EndLevelWinWindow/nextLevelButton").activeInHierarchy);
            Assert.True(StreamedSaves.Get<bool>("level_2"));
            Play.Run("click Canvas/EndLevelWinWindow/backToMenuButton", "seconds 1");
            // The won level is not offered again.
            Assert.False(Commands.Find("Canvas/MainMenuScreen/continueButton").activeSelf);

            // After the menu, level_1 is started again and its plot dialog skipped.
            Play.Run("call Canvas/MainMenuScreen LoadLevel level_1", "seconds 1", "click Canvas/PlotDialogWindow/skipButton", "seconds 1");
            // Spending 500 makes the restart's return to 2000 visible.
            Wallet.Instance.TryProcessTransaction(-500);
            RunChain("lf_fail", new EventObjectEndLevel { isWin = false });
            Assert.True(IsOpen<EndLevelFailWindow>());
            Assert.Contains("keyLabel: Days played", Play.Run("print Canvas/EndLevelFailWindow"));
            // A failed level is not marked as done.
            Assert.False(StreamedSaves.Get<bool>("level_1"));

            // The restart node reloads the level from its data: the money is back to 2000, the
            // fail window is gone, and the intro dialog opens again.
            RunChain("lf_restart", new EventObjectRestartLevel());
            Play.Run("seconds 1");
            Assert.Equal("level_1", Location.Instance.currentLocationSettings.key);
            Assert.Equal(2000, Wallet.Instance.Money);
            Assert.False(IsOpen<EndLevelFailWindow>());
            Assert.True(IsOpen<PlotDialogWindow>());
        }

        [Fact]
        public void Level2SendsThePoliceTwoDaysAfterTheCallAndFailsWhenTheCaptureTaskRunsOut()
        {
            Level("level_2");
            // The phone call comes within the first 8 seconds; choosing the second answer sets the
            // police visit in motion.
            Play.Run("seconds 8", "click Canvas/PhoneDialogWindow/testButton",
                "click Canvas/PhoneDialogWindow/choicesContent/ChatChoice(Clone)[1]/button",
                "click Canvas/PhoneDialogWindow/testButton", "click Canvas/PhoneDialogWindow/testButton", "seconds 230");
            Assert.DoesNotContain("Police", Notifications());
            // At 5 s an hour a day is 120 s, so two days after a call taken near 8 s comes near
            // 248 s. That lies between the checks at 238 s and 268 s.
            Play.Run("seconds 30");
            Assert.Contains("Police at the door", Notifications());
            // The door notification opens the encounter. Its first choice pays a bribe of 300,
            // recorded as the bribe statistic.
            Play.Run("click Canvas/NotificationPanel/container/TimerNotification(Clone)/interactionObject", "seconds 3",
                "click Canvas/EncounterDialogWindow/choicesContent/ChatChoice(Clone)[0]/button", "seconds 2");
            Assert.Equal(300, StatisticsTracker.GetEventOccurancies("bribe"));
            Assert.False(IsOpen<EndLevelFailWindow>());

            // Four days for the capture: then the level ends as failed.
            Play.Run("seconds 240");
            Assert.True(IsOpen<EndLevelFailWindow>());
            Assert.False(StreamedSaves.Get<bool>("level_2"));
        }

        // ------------------------------------------------------------------ save and load

        [Fact]
        public void PausedLevelIsSavedAndTheContinuePathReadsEveryManagerBack()
        {
            Level("level_1");
            // Baseline count of ground cells, to show that exactly one dug cell survives the save.
            int fresh = GroundCells();
            // The intro is finished, one cell dug, and the digging task completed.
            Play.Run("click Canvas/PlotDialogWindow/nextButton", "click Canvas/PlotDialogWindow/nextButton",
                "click Canvas/PlotDialogWindow/nextButton", "seconds 1",
                "touch Location/BuildingView(Clone)/GroundCell/groundCell(Clone)", "click Canvas/RoomActionButton", "seconds 3");
            // State is changed in several managers, so each one's read-back can be checked after
            // Continue.
            StatisticsTracker.TrackEvent("sell_any", 1);
            CharacterItemManager.Instance.AddItem("knife", 2);
            TruckManager.Instance.CreateTruck("delivery_truck", 1);
            LockManager.Instance.ChangeLockState("FuncFireEmployee", false);
            int money = Wallet.Instance.Money;
            int grounds = GroundCells();
            Assert.Equal(fresh - 1, grounds);
            // The in-game date before the save; after loading it must not go back.
            System.DateTime date = TimeManager.Instance.GetPersistantData().currentDate;

            // Saves are at most one in 5 s: the task's own save was just now.
            Play.Run("seconds 5", "key Start", "frames 2", "click Canvas/PauseWindow/mainMenuButton", "seconds 1");
            Assert.NotNull(Commands.Find("Canvas/MainMenuScreen"));
            Play.Run("click Canvas/MainMenuScreen/continueButton", "seconds 1");

            Assert.Equal("level_1", Location.Instance.currentLocationSettings.key);
            Assert.Equal(money, Wallet.Instance.Money);
            // The single dig is counted as one dig_out event after the load.
            Assert.Equal(1, StatisticsTracker.GetEventOccurancies("dig_out"));
            Assert.Equal(2, CharacterItemManager.Instance.items["knife"]);
            Assert.Single(TruckManager.Instance.GetDeliveryTruckViews());
            Assert.False(LockManager.Instance.GetLockState("FuncFireEmployee"));
            Assert.Equal(grounds, GroundCells());
            // Time may run on after the load, so only "not earlier" is checked.
            Assert.True(TimeManager.Instance.GetPersistantData().currentDate >= date);
            // The selling task is entered again with its count so far.
            Assert.Contains("1 / 3", Notifications());
            // Continue does not replay the intro dialog.
            Assert.False(IsOpen<PlotDialogWindow>());
        }

        [Fact]
        public void ContinueGivesTheSavedRoomToItsHoldersNotToIdleStaffSavedBeforeThem()
        {
            Level("default_location");
            // Path prefix for the player's building, the first building view.
            const string Home = "Location/BuildingView(Clone)[0]/";
            // Both workers leave the shop idle; the two hired then take production_green.
            Play.Run("touch " + Home + "CharacterView(Clone)[1]", "touch " + Home + "EmptyRoomCell",
                "touch " + Home + "CharacterView(Clone)[2]", "touch " + Home + "EmptyRoomCell",
                "touch " + Home + "employee_room", "click Canvas/RoomActionButton",
                "call Canvas/HireWindow/scroll/container/HireWindowItem(Clone)[0] TryToHire",
                "call Canvas/HireWindow/scroll/container/HireWindowItem(Clone)[0] TryToHire",
                "click Canvas/HireWindow/closeButton", "seconds 10");
            // The room's holders before saving, in order, to compare after the load.
            Room green = Play.Get<Room>(Home + "production_green");
            List<Employee> holders = green.GetAssignedEmployees().ToList();

            // Pause, go to the main menu, then continue. The 15 seconds let the staff settle into
            // their rooms.
            Play.Run("key Start", "frames 2", "click Canvas/PauseWindow/mainMenuButton", "seconds 1", "key Submit",
                "click Canvas/MainMenuScreen/continueButton", "seconds 15");

            green = Play.Get<Room>(Home + "production_green");
            // The same employees hold the room, in the same order, as before the save.
            Assert.Equal(holders.Select(e => e.GetEmployeeData().Name), green.GetAssignedEmployees().Select(e => e.GetEmployeeData().Name));
        }

        [Fact]
        public void ALevelPlayedAgainStartsWithTheGangWalletsOfItsData()
        {
            Level("level_2");
            // After six seconds gang 0's wallet has grown above zero.
            Play.Run("seconds 6");
            Assert.True(Location.Instance.currentLocationSettings.locationAISettings[0].wallet > 0);

            // Loaded again from the menu, the level takes the gang wallet from its data (0), not
            // the one it had reached in the earlier play.
            Play.Run("scene Main", "seconds 1", "call Canvas/MainMenuScreen LoadLevel level_2", "frames 2");
            Assert.Equal(0f, Location.Instance.currentLocationSettings.locationAISettings[0].wallet);
        }

        [Fact]
        public void NoSaveWithinFiveSecondsDuringARaidOrInThePlayTest()
        {
            Level("level_1");
            // Save(true) writes the file at once right after the level loads.
            Location.Instance.Save(true);
            Assert.True(System.IO.File.Exists(SaveFile));
            System.IO.File.Delete(SaveFile);
            // A plain Save() within 5 s of the last save writes nothing.
            Location.Instance.Save();
            Assert.False(System.IO.File.Exists(SaveFile));
            Play.Run("seconds 5");
            // Once 5 s have passed, a plain Save() writes again.
            Location.Instance.Save();
            Assert.True(System.IO.File.Exists(SaveFile));

            System.IO.File.Delete(SaveFile);
            // A police raid on the player; while it runs, even Save(true) writes nothing.
            RunChain("lf_raid", Node(new EventObjectRaid { fraction = 0, raidTargetType = RaidTargetType.RandomPlayer, characters = new[] { "cop_1" } },
                new EventObjectStub()));
            Location.Instance.Save(true);
            Assert.False(System.IO.File.Exists(SaveFile));

            // The editor's play-test location (saved by its Play button) is never saved.
            var playTest = (LocationSettings)Database<LocationSettings>.GetInstance().GetItem("level_1").Clone();
            playTest.key = "playTest";
            Database<LocationSettings>.GetInstance().Add(playTest, true);
            var quest = (EventChain)Database<EventChain>.GetInstance().GetItem("level_1_main_quest").Clone();
            quest.key = "playTest_main_quest";
            Database<EventChain>.GetInstance().Add(quest, true);
            // Selecting the copy as the current location makes the game scene load it.
            StreamedSaves.Set("location", "playTest");
            Play.Run("scene Game", "seconds 6");
            Assert.Equal("playTest", Location.Instance.currentLocationSettings.key);
            // The play-test location is not saved even with Save(true).
            Location.Instance.Save(true);
            Assert.False(System.IO.File.Exists(SaveFile));
        }

        // ------------------------------------------------------------------ pause and time

        [Fact]
        public void PauseSavesAndFreezesTheClockUntilCancelAndItsButtonsLeaveTheLevel()
        {
            Play.Scene(Boot.GameScene);
            var scheduled = new List<string>();
            // The first event repeats every in-game hour; the second fires once, after two hours.
            TimeManager.ScheduleEvent(new ScheduledEvent(System.TimeSpan.FromHours(1), () => scheduled.Add("hourly"), true));
            TimeManager.ScheduleEvent(new ScheduledEvent(System.TimeSpan.FromHours(2), () => scheduled.Add("once"), false));
            // At 5 s an hour, 6 s is past one hour but short of two, so only the first hourly run
            // has happened.
            Play.Run("seconds 6");
            Assert.Equal(new[] { "hourly" }, scheduled);
            // Playing alone does not write a save.
            Assert.False(System.IO.File.Exists(SaveFile));

            // Opening the pause window saves the game and stops time, with a time scale of 0.
            Play.Run("key Start", "frames 2");
            Assert.True(IsOpen<PauseWindow>());
            Assert.True(System.IO.File.Exists(SaveFile));
            Assert.Equal(0f, Time.timeScale);
            System.DateTime date = TimeManager.Instance.GetPersistantData().currentDate;
            // Ten seconds of pause leave the in-game date unchanged.
            Play.Run("seconds 10");
            Assert.Equal(date, TimeManager.Instance.GetPersistantData().currentDate);
            Assert.True(Commands.Find("HUD/TopPanel/pauseLabel").activeSelf);

            // Cancel closes the pause; ten more seconds add two hours, for three hours of play in
            // all.
            Play.Run("key Cancel", "seconds 10");
            Assert.False(IsOpen<PauseWindow>());
            // 3 h of play (5 s an hour): the repeating event thrice, the other once.
            Assert.Equal(3, scheduled.Count(e => e == "hourly"));
            Assert.Equal(1, scheduled.Count(e => e == "once"));
            // The hours label shows the three hours with two digits.
            Assert.Equal("03", Play.Text("HUD/TopPanel/hoursLabel"));
            // No pause over another window.
            Play.Run("click HUD/TopPanel/staffButton", "key Start", "frames 2");
            Assert.False(IsOpen<PauseWindow>());
            Play.Run("click Canvas/StaffManagementWindow/closeButton");

            // Restart: the level anew, not from the save.
            Wallet.Instance.TryProcessTransaction(-500);
            Play.Run("click HUD/TopPanel/pauseButton", "click Canvas/PauseWindow/restartButton", "seconds 1");
            Assert.Equal(2000, Wallet.Instance.Money);
            // The restart did not load from the save.
            Assert.False(StreamedSaves.Get<bool>("FromSave"));

            // ResetProgress closes the pause window and marks a new game as started.
            Play.Run("key Start", "call Canvas/PauseWindow ResetProgress", "frames 2");
            Assert.False(IsOpen<PauseWindow>());
            Assert.True(StreamedSaves.Get<bool>("newGameStarted"));

            // Quit asks first; its second button confirms, which sets EngineLoop's quit request.
            Play.Run("key Start", "call Canvas/PauseWindow Quit", "click Canvas/ModalWindow/secondButton");
            Assert.True(EngineLoop.QuitRequested);
        }

        // ------------------------------------------------------------------ notifications

        [Fact]
        public void RaidNotificationsMoveTheCameraToTheCarAndTheDoorAndTheBribeEndsTheRaid()
        {
            Level("level_1");
            Play.Run("click Canvas/PlotDialogWindow/skipButton", "seconds 1");
            int money = Wallet.Instance.Money;
            Transform camera = CameraController.Instance.transform;
            // Raid with a bribe of 100 through the simple bribe dialog. Its exit adds 1 after the
            // raid, so the order of payment and exit shows in the final balance.
            RunChain("lf_raid", Node(new EventObjectRaid { fraction = 0, bribe = 100, raidTargetType = RaidTargetType.RandomPlayer,
                dialogId = "dg_simplebribe_01", characters = new[] { "cop_1" } }, Node(new EventObjectChangeMoney { amount = 1 }, new EventObjectStub())));
            Play.Run("frames 2");
            Assert.Contains("Police are coming Hideout", Notifications());
            // The police car is the only active truck view; it starts well to the right of the
            // player's building.
            Transform car = Location.Instance.GetComponentsInChildren<TruckView>(false).Single().transform;
            Assert.True(car.position.x > 10f);

            // Following the car: the camera goes its way (as far as the city's edge).
            Play.Run("click Canvas/NotificationPanel/container/DistrictTargetNotification(Clone)/interactionObject", "seconds 1");
            Assert.True(camera.position.x > 1f);
            // The camera follows the car but stops at its right limit, MaxX.
            Assert.Equal(CameraController.Instance.MaxX(), camera.position.x);
            // After 20 s the car has arrived and the "door" notification has replaced the approach
            // notification.
            Play.Run("seconds 20");
            Assert.Contains("Police at the door Hideout", Notifications());
            // Nothing has been paid yet.
            Assert.Equal(money, Wallet.Instance.Money);

            // The door notification brings the camera home and opens the "encounter" dialog.
            Play.Run("click Canvas/NotificationPanel/container/TimerNotification(Clone)/interactionObject", "seconds 3");
            // Compared to two decimal places, because the camera comes to rest at x 0.
            Assert.Equal(0f, camera.position.x, 2);
            Assert.True(IsOpen<EncounterDialogWindow>());
            Assert.Contains("100 and we never came here.", Play.Run("print Canvas/EncounterDialogWindow/dialogContent"));
            // The first choice pays the bribe.
            Play.Run("click Canvas/EncounterDialogWindow/choicesContent/ChatChoice(Clone)/button", "seconds 2");

            // The bribe of 100 is paid, then the raid's exit adds 1.
            Assert.Equal(money - 100 + 1, Wallet.Instance.Money);
            Assert.Equal(100, StatisticsTracker.GetEventOccurancies("bribe"));
            Assert.False(IsOpen<EncounterDialogWindow>());
            // The bribe ends the raid, so no police notification is left.
            Assert.DoesNotContain("Police", Notifications());
        }

        [Fact]
        public void TimedAndButtonNotificationsTipsAndInfoMessagesShowAndGo()
        {
            Play.Scene(Boot.GameScene);
            int money = Wallet.Instance.Money;
            // A timed notice (0.02 day) nobody clicks leaves by OnTimeOver.
            RunChain("lf_timed", Node(new EventObjectShowNotification { text = "nt_task_sell_done", time = 0.02f, useOnTimeOver = true },
                Node(new EventObjectChangeMoney { amount = 1000 }, new EventObjectStub()),
                Node(new EventObjectChangeMoney { amount = 7 }, new EventObjectStub())));
            bool pressed = false;
            // A button notification whose callback only records that it was pressed.
            NotificationManager.AddInteractiveNotification(new ButtonInteractiveNotificationModel("alarm", "nt_research_ready", "open_research_window",
                NotificationStyle.Info, null, () => pressed = true));
            string said = Play.Run("frames 2", "print Canvas/NotificationPanel/container");
            // The 0.02-day limit is short enough that the timer already shows 0 seconds left.
            Assert.Contains("TimerNotification(Clone)/secondsLeft: 0", said);
            Assert.Contains("ButtonNotification(Clone)/notificationDescription: Research is ready", said);

            // The button is pressed through its handler; the three seconds let the timed notice
            // run out as well.
            Play.Run("call Canvas/NotificationPanel/container/ButtonNotification(Clone) OnButtonInteraction", "seconds 3");
            Assert.True(pressed);
            // Only the timed notice's OnTimeOver +7 changed the money.
            Assert.Equal(money + 7, Wallet.Instance.Money);
            said = Notifications();
            Assert.DoesNotContain("ButtonNotification", said);
            Assert.DoesNotContain("TimerNotification", said);

            // A room panel's help tip is the room's description.
            Play.Run("touch Location/BuildingView(Clone)/sell_room", "call Canvas/ContextPanelController/view/SellRoomContextPanel(Clone) ShowTip");
            Assert.True(IsOpen<TipWindow>());
            Assert.Contains("tipText: Shop.", Play.Run("print Canvas/TipWindow"));
            Play.Run("click Canvas/TipWindow/closeButton");
            Assert.False(IsOpen<TipWindow>());
            // An image tip with no picture of that id does not open.
            Play.Run("call Canvas/ImageTipWindow Show no_such_tip");
            Assert.False(IsOpen<ImageTipWindow>());

            // Digging without the money: the action is refused with an info message, which fades.
            Wallet.Instance.TryProcessTransaction(-Wallet.Instance.Money);
            Play.Run("touch Location/BuildingView(Clone)/GroundCell/groundCell(Clone)", "click Canvas/RoomActionButton");
            // Digging is refused with a "Not enough money" message.
            Assert.Contains("message: Not enough money", Play.Run("print Canvas/InfoMessage"));
            Play.Run("seconds 3");
            // Three seconds later the message's view is hidden again.
            Assert.False(Commands.Find("Canvas/InfoMessage/view").activeSelf);
        }

        // ------------------------------------------------------------------ navigation

        [Fact]
        public void CameraGoesBuildingToBuildingByKeysTheMapAndTheBuildingList()
        {
            Level("level_1");
            Play.Run("click Canvas/PlotDialogWindow/skipButton", "seconds 1");
            Transform camera = CameraController.Instance.transform;
            // x position of the camera at the player's building, the reference for every move
            // below.
            float home = camera.position.x;

            // Moving left from home leaves the camera where it was, since no building lies to its
            // left.
            Play.Run("key ToLeftBuilding", "seconds 1");
            Assert.Equal(home, camera.position.x);
            // Moving right lands on the next building, further right.
            Play.Run("key ToRightBuilding", "seconds 1");
            float right = camera.position.x;
            Assert.True(right > home);
            // Not while a window is open: the key sorts the list instead.
            Play.Run("click HUD/TopPanel/buildingsButton", "key ToLeftBuilding", "seconds 1");
            Assert.Equal(right, camera.position.x);
            // The player's one building listed; picking it brings the camera home.
            Play.Run("click Canvas/BuildingManagementWindow/scroll/container/BuildingManagementItem(Clone)",
                "call Canvas/BuildingManagementWindow MoveToSelectedBuilding", "seconds 2");
            Assert.False(IsOpen<BuildingManagementWindow>());
            Assert.Equal(home, camera.position.x);

            // The city map: one view per building; clicking the last one moves the camera there.
            NavigationBarBuildingView[] map = Object.FindObjectsOfType<NavigationBarBuildingView>();
            // The level has three buildings, one map view each.
            Assert.Equal(3, map.Length);
            // Clicking the last view takes the camera at least as far right as the building next
            // to home.
            map.Last().OnClick();
            Play.Run("seconds 1");
            Assert.True(camera.position.x >= right);
        }

        [Fact]
        public void TopPanelAndListsShowTheLevelAndAGamepadGetsItsPrompts()
        {
            Play.Scene(Boot.GameScene);
            // Starting from 2000, spending 150 leaves 1850.
            Wallet.Instance.TryProcessTransaction(-150);
            TruckManager.Instance.CreateTruck("delivery_truck", 1);
            string said = Play.Run("frames 2", "print HUD/TopPanel");
            Assert.Contains("moneyView: $1850", said);
            Assert.Contains("prodLabel0: $20", said);
            Assert.Contains("daysLabel: 1", said);
            // Two employees out of room for four; one building owned out of three.
            Assert.Contains("employeeCapacityLabel: 2 / 4", said);
            Assert.Contains("buildingLabel: 1 / 3", said);
            // Hidden and shown again, the panel still follows the money.
            Commands.Find("HUD/TopPanel").SetActive(false);
            Commands.Find("HUD/TopPanel").SetActive(true);
            // A further 50 spent brings the shown money to 1800.
            Wallet.Instance.TryProcessTransaction(-50);
            Assert.Equal("$1800", Play.Text("HUD/TopPanel/moneyView"));
            said = Play.Run("click HUD/TopPanel/staffButton", "print Canvas/StaffManagementWindow/scroll");
            // Splitting on the label gives one more piece than there are labels, so two staff
            // entries are listed.
            Assert.Equal(2, said.Split("nameLabel: ").Length - 1);
            said = Play.Run("click Canvas/StaffManagementWindow/closeButton", "click HUD/TopPanel/trucksButton", "tree Canvas/TruckManagementWindow/scroll");
            // Counted the same way, the one created truck is listed once.
            Assert.Equal(1, said.Split("TruckManagementItem(Clone)").Length - 1);
            Play.Run("click Canvas/TruckManagementWindow/closeButton");

            // The controller is set back to the mouse even if an assertion fails, so no later test
            // runs with gamepad prompts on.
            try
            {
                // A gamepad in use: the prompts show what its buttons do for the selected room.
                Rewired.ReInput.SetLastActiveController(Rewired.ControllerType.Joystick);
                // With the sell room selected, the gamepad prompts name the actions of its
                // buttons.
                said = Play.Run("frames 2", "touch Location/BuildingView(Clone)/sell_room", "frames 2", "print Canvas/GamepadControls");
                Assert.True(Commands.Find("Canvas/GamepadControls/view").activeSelf);
                Assert.Contains("submitControl/action: Sell priority", said);
                Assert.Contains("helpControl/action: Help", said);
            }
            finally
            {
                Rewired.ReInput.SetLastActiveController(Rewired.ControllerType.Mouse);
                Play.Run("frames 2");
            }
            // Back on the mouse, no gamepad is reported and the prompts are hidden.
            Assert.False(InputManager.IsGamepadPresent);
            Assert.False(Commands.Find("Canvas/GamepadControls/view").activeSelf);
        }
    }
}
