/*
 * Xunit tests of the player's building. Each test first loads the game scene with Play.Scene, then
 * acts through typed command strings given to Play.Run ('touch', 'click', 'print', 'seconds') and
 * through the managers directly. It then checks the wallet, StatisticsTracker counters, cell
 * types, the room list and lock states. The helpers turn components into command paths with
 * sibling indexes, force a selection, find shop tiles by room key and set the wallet to an exact
 * amount. Four tests call QuietAI, which raises the attack delay on a copy of the location
 * settings before time is advanced.
 */
using System.Collections.Generic;
using System.Linq;
using Start;
using Start.Scenes;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The player's building in the default location: dig cells, build rooms from the shop,
    /// upgrade, sell and demolish them, electricity, and the feature locks.
    /// </summary>
    public class BuildingTests : FailsOnThrow
    {
        /// <summary>
        /// The path carries no sibling index, unlike those built by PathOf; the dig tests both
        /// touch this view and read its cell.
        /// </summary>
        private const string DigView = "Location/BuildingView(Clone)/GroundCell/groundCell(Clone)";
        private const string Action = "Canvas/RoomActionButton";
        /// <summary>
        /// A panel name with its (Clone) suffix is appended to this prefix, as PanelButton does.
        /// </summary>
        private const string Panels = "Canvas/ContextPanelController/view/";
        /// <summary>
        /// Build and Submit are complete click commands passed to Play.Run as they stand; the other
        /// constants are paths that still need a verb.
        /// </summary>
        private const string Build = "click Canvas/RoomShopWindow/buildButton";
        private const string Submit = "click Canvas/RoomUpgradesWindow/submitButton";

        private static Building Home()
        {
            return Location.Instance.layout.GetMainBuilding();
        }

        /// <summary>
        /// The level's gangs hold back: from the second game day they may raid the building, and a
        /// cell hollows or a room is built in two.
        /// </summary>
        private static void QuietAI()
        {
            // Every AI entry of the cloned settings gets attackDelay 100, and the copy is then
            // passed to Kit.Wire under the field name locationSettings.
            var settings = (LocationSettings)Location.Instance.currentLocationSettings.Clone();
            foreach (LocationAISettings ai in settings.locationAISettings) ai.attackDelay = 100f;
            Kit.Wire(Location.Instance, "locationSettings", settings);
        }

        /// <summary>The typed-command path of an object, [i] among siblings of its name.</summary>
        private static string PathOf(Component c)
        {
            Transform t = c.transform;
            // A root object is named without an index, which ends the recursion.
            if (t.parent == null) return t.name;
            int i = 0;
            // Walks the siblings up to t itself and counts those with the same name, so the index
            // is t's rank among its namesakes. With children A, B, A, the second A gets .../A[1].
            for (int k = 0; t.parent.GetChild(k) != t; k++)
            {
                if (t.parent.GetChild(k).name == t.name) i++;
            }
            return PathOf(t.parent) + "/" + t.name + "[" + i + "]";
        }

        /// <summary>Touches a world object so that it ends up selected (a touch on the selected one drops it).</summary>
        private static void Select(Component c)
        {
            // The extra touch matters when a test selects the same object again, as with the dorm
            // in the upgrade tests. A component that isn't ISelectable casts to null here.
            if (SelectionManager.IsCurrentlySelected(c as ISelectable)) Play.Run("touch " + PathOf(c));
            Play.Run("touch " + PathOf(c));
        }

        /// <summary>The room panel's upgrade or delete button.</summary>
        private static string PanelButton(string panel, string action)
        {
            return "click " + Panels + panel + "(Clone)/" + action;
        }

        private static bool ActionShown()
        {
            // The tests read a false interactable flag on the room action button as "action
            // unavailable".
            return Play.Get<Button>(Action).interactable;
        }

        private static RoomShopItem Tile(string room)
        {
            // Only active tiles are searched (includeInactive false). Gives null when no tile has
            // that key, which the locked-room check relies on.
            return UIManager.Instance.GetWindow<RoomShopWindow>().GetComponentsInChildren<RoomShopItem>(false)
                .FirstOrDefault(t => t.GetData().key == room);
        }

        /// <summary>A click on a shop tile (the press selects it).</summary>
        private static void Pick(string room)
        {
            // If no tile has that key, Tile returns null and PathOf then throws, failing the test.
            Play.Run("click " + PathOf(Tile(room)));
        }

        /// <summary>Leaves that much money in the wallet.</summary>
        private static void Spend(int left)
        {
            // The difference is passed as the amount: with 1000 money and left = 10 it is -990.
            // Assert.True fails the test when the transaction is refused.
            Assert.True(Wallet.Instance.TryProcessTransaction(left - Wallet.Instance.Money));
        }

        // ------------------------------------------------------------------ dig

        [Fact]
        public void DiggingPaysByDepthAndHollowsALadderUnderALadderOrARoomBesideAWalkway()
        {
            Play.Scene(Boot.GameScene);
            QuietAI();
            BuildingLayout layout = Home().layout;
            int money = Wallet.Instance.Money;
            var dug = new List<int>();
            var expected = new List<System.Type>();
            // Each pass reads the cell afresh through DigView before digging, and records its id
            // and the type it is expected to become.
            for (int i = 0; i < 2; i++)
            {
                GroundCell ground = Play.Get<GroundCellView>(DigView).GetCell();
                dug.Add(ground.id);
                // A walkable neighbour on either side means the cell should become an empty room
                // cell; otherwise it should become a ladder.
                bool side = ground.leftNeighbour is WalkableCell || ground.rightNeighbour is WalkableCell;
                expected.Add(side ? typeof(EmptyRoomCell) : typeof(LadderCell));
                // The touch selects the cell, then 'print' returns the action button's text, which
                // must offer digging.
                Assert.Contains("Dig out", Play.Run("touch " + DigView, "print " + Action));
                Play.Run("click " + Action);
            }

            int width = layout.GetHorizontalSize();
            // Each cell costs id / width (integer division) times 20. With width 10, ids 23 and 33
            // cost 2*20 + 3*20 = 100.
            Assert.Equal(money - dug.Sum(id => id / width * 20), Wallet.Instance.Money);
            Assert.Equal(2, StatisticsTracker.GetEventOccurancies("dig_out"));
            Assert.Equal(expected, dug.Select(id => layout.cells[id].GetType()));
            // Only the first dug cell is checked to still be hollowing right after the digs.
            Assert.True(((HollowedCell)layout.cells[dug[0]]).IsHollowing());

            // After 'seconds 241', neither dug cell may still be hollowing.
            Play.Run("seconds 241");
            Assert.All(dug, id => Assert.False(((HollowedCell)layout.cells[id]).IsHollowing()));
        }

        [Fact]
        public void DiggingNeedsTheDiggingLockAndTheMoney()
        {
            Play.Scene(Boot.GameScene);
            // With the digging lock closed, touching the cell must leave the action button
            // non-interactable.
            LockManager.Instance.ChangeLockState("FuncDigging", false);
            Play.Run("touch " + DigView);
            Assert.False(ActionShown());

            LockManager.Instance.ChangeLockState("FuncDigging", true);
            Spend(10);
            // The cell was already touched above, so it is touched twice to end selected. The
            // click with 10 money must then be refused.
            Play.Run("touch " + DigView, "touch " + DigView, "click " + Action);
            Assert.Equal(10, Wallet.Instance.Money);
            // The refusal shows the localized not-enough-money text, and the cell stays a
            // GroundCell with no dig_out event.
            Assert.Equal("nt_not_enough_money".Localize(), Play.Text("Canvas/InfoMessage/message"));
            Assert.Equal(0, StatisticsTracker.GetEventOccurancies("dig_out"));
            Assert.IsType<GroundCell>(Play.Get<GroundCellView>(DigView).GetCell());
        }

        // ------------------------------------------------------------------ build

        [Fact]
        public void ShopListsTheLocationRoomsAndPlacesThePickedOneForItsPrice()
        {
            Play.Scene(Boot.GameScene);
            EmptyRoomCell cell = Home().layout.cells.OfType<EmptyRoomCell>().First();
            int money = Wallet.Instance.Money;
            Select(cell);
            Assert.Contains("Build", Play.Run("print " + Action));
            Play.Run("click " + Action);
            // The shop must list exactly as many active tiles as the location has rooms.
            Assert.Equal(Location.Instance.currentLocationSettings.rooms.Count,
                UIManager.Instance.GetWindow<RoomShopWindow>().GetComponentsInChildren<RoomShopItem>(false).Length);

            // A lab's description shows its product's picture.
            Pick("production_purple");
            Assert.Equal("purple", Commands.Find("Canvas/RoomShopWindow").GetComponentInChildren<ProductionRoomDescPanel>().transform.Find("prodTypeImage").GetComponent<Image>().sprite.name);
            Pick("electricity_room");
            Assert.Equal("Generator", Play.Text("Canvas/RoomShopWindow/itemName"));
            Play.Run(Build);

            // The generator costs 300. The spend_on_room counter is expected to hold that amount,
            // not a count of builds.
            Assert.Equal(money - 300, Wallet.Instance.Money);
            Assert.Equal(300, StatisticsTracker.GetEventOccurancies("spend_on_room"));
            // The cell is looked up again by id, because after the purchase it is expected to be a
            // RoomCell holding the new room.
            Room room = ((RoomCell)Home().layout.cells[cell.id]).GetRoom();
            Assert.IsType<ElectricityRoomData>(room.GetRoomData());
            Assert.NotNull(room.GetComponent<ElectricityRoom>());
            // The room is expected to be still under construction right after the purchase, and
            // the shop window must have closed.
            Assert.True(room.IsBuilding());
            Assert.False(UIManager.Instance.IsWindowOpen(UIManager.Instance.GetWindow<RoomShopWindow>()));
        }

        [Fact]
        public void ShopRefusesAClosedShopALockedRoomASellRoomUnderGroundAndARoomBeyondTheMoney()
        {
            Play.Scene(Boot.GameScene);
            QuietAI();
            BuildingLayout layout = Home().layout;
            LockManager.Instance.ChangeLockState("FuncRoomConstruction", false);
            // With the construction lock closed, selecting an empty cell leaves the action
            // unavailable.
            Select(layout.cells.OfType<EmptyRoomCell>().First());
            Assert.False(ActionShown());
            LockManager.Instance.ChangeLockState("FuncRoomConstruction", true);

            // Digs twice and waits so that an empty room cell off the upper floor exists; First
            // throws if none does.
            Play.Run("touch " + DigView, "click " + Action, "touch " + DigView, "click " + Action, "seconds 241");
            EmptyRoomCell under = layout.cells.OfType<EmptyRoomCell>().First(c => !layout.IsInUpperFloor(c.id));
            // A closed room lock must drop that room's tile from the shop, so Tile gives null.
            LockManager.Instance.ChangeLockState("research_room", false);
            Select(under);
            Play.Run("click " + Action);
            Assert.Null(Tile("research_room"));

            int rooms = layout.rooms.Count;
            int money = Wallet.Instance.Money;
            Pick("sell_room");
            // floorReason flags sell_room as not allowed on this floor, so building it must change
            // neither the rooms nor the money.
            Assert.True(Tile("sell_room").floorReason.activeSelf);
            Play.Run(Build);
            Assert.Equal(rooms, layout.rooms.Count);
            Assert.Equal(money, Wallet.Instance.Money);

            // With 100 left, storage_room is expected to be out of reach, and neither the room
            // count nor the wallet may change.
            Spend(100);
            Pick("storage_room");
            Play.Run(Build);
            Assert.Equal(rooms, layout.rooms.Count);
            Assert.Equal(100, Wallet.Instance.Money);
        }

        // ------------------------------------------------------------------ upgrade, sell, demolish

        [Fact]
        public void UpgradeIsBoughtSoldBackAtHalfAndADemolishedRoomLeavesEmptyCells()
        {
            Play.Scene(Boot.GameScene);
            BuildingLayout layout = Home().layout;
            Room dorm = layout.rooms.First(r => r.GetRoomData().key == "employee_room");
            var data = (EmployeeRoomData)dorm.GetRoomData();
            int slots = data.employeeSlots;
            int money = Wallet.Instance.Money;
            Select(dorm);
            // Opening the upgrade window and submitting buys upg_employee_1 for 200. That adds 2
            // slots, which the panel's capacityLabel shows as '+ N'.
            Play.Run(PanelButton("EmployeeRoomContextPanel", "upgradeAction"), Submit);
            Assert.Equal("upg_employee_1", data.currentUpgrade);
            Assert.Equal(slots + 2, data.employeeSlots);
            Assert.Equal(money - 200, Wallet.Instance.Money);
            Assert.Equal("+ " + (slots + 2), Play.Text(Panels + "EmployeeRoomContextPanel(Clone)/capacityLabel"));

            // The installed upgrade selected in the window is sold back.
            Play.Run(PanelButton("EmployeeRoomContextPanel", "upgradeAction"), Submit);
            Assert.Null(data.currentUpgrade);
            Assert.Equal(slots, data.employeeSlots);
            // The sale refunds half of 200, so the wallet ends 100 below the start.
            Assert.Equal(money - 100, Wallet.Instance.Money);

            Room lab = layout.rooms.First(r => r.GetRoomData().key == "production_green");
            // The lab's cell ids are gathered before demolition, because afterwards each of those
            // cells is expected to be an EmptyRoomCell.
            int[] cells = layout.cells.OfType<RoomCell>().Where(c => c.GetRoom() == lab).Select(c => c.id).ToArray();
            Select(lab);
            Play.Run(PanelButton("ProductionRoomContextPanel", "deleteAction"));
            // Demolition refunds half the price with integer division: a price of 250 gives 125.
            Assert.Equal(money - 100 + lab.GetRoomData().price / 2, Wallet.Instance.Money);
            Assert.DoesNotContain(lab, layout.rooms);
            Assert.All(cells, id => Assert.IsType<EmptyRoomCell>(layout.cells[id]));
            Assert.Equal(1, StatisticsTracker.GetEventOccurancies("remove_production_green"));

            // A double click on the installed upgrade's tile sells it, as its submit button does.
            const string Tile = "click Canvas/RoomUpgradesWindow/containerObject/RoomUpgradeShopItem(Clone)";
            money = Wallet.Instance.Money;
            Select(dorm);
            // The local constant Tile hides the Tile method for the rest of this test. The upgrade
            // is bought again, the window is reopened and the installed tile is clicked twice, for
            // a net cost of 200 - 100.
            Play.Run(PanelButton("EmployeeRoomContextPanel", "upgradeAction"), Submit,
                PanelButton("EmployeeRoomContextPanel", "upgradeAction"), Tile, Tile);
            Assert.Null(data.currentUpgrade);
            Assert.Equal(money - 100, Wallet.Instance.Money);
        }

        [Fact]
        public void UpgradeNeedsTheUpgradeLockAndTheMoney()
        {
            Play.Scene(Boot.GameScene);
            Room dorm = Home().layout.rooms.First(r => r.GetRoomData().key == "employee_room");
            LockManager.Instance.ChangeLockState("FuncRoomUpgrade", false);
            Select(dorm);
            // With FuncRoomUpgrade closed, the upgrade button's object is expected to be inactive,
            // not merely non-interactable.
            Assert.False(Commands.Find(Panels + "EmployeeRoomContextPanel(Clone)/upgradeAction").activeSelf);

            LockManager.Instance.ChangeLockState("FuncRoomUpgrade", true);
            Select(dorm);
            Spend(100);
            // With only 100 money the upgrade is refused, and the info message shows the literal
            // text 'Error' rather than a localized key.
            Play.Run(PanelButton("EmployeeRoomContextPanel", "upgradeAction"), Submit);
            Assert.Null(dorm.GetRoomData().currentUpgrade);
            Assert.Equal(100, Wallet.Instance.Money);
            Assert.Equal("Error", Play.Text("Canvas/InfoMessage/message"));
        }

        // ------------------------------------------------------------------ electricity

        [Fact]
        public void FullElectricityRefusesRoomsAndUpgradesButAGeneratorIsBuiltAndRaisesIt()
        {
            Play.Scene(Boot.GameScene);
            QuietAI();
            Building home = Home();
            ResourcesManager power = home.resourceManager;
            // Setting initialCapacity to the current consumption leaves zero free slots, the
            // full-electricity state the rest of the test needs.
            Kit.Wire(power, "initialCapacity", power.GetElectricityConsumption());
            Assert.Equal(0, power.GetElectricityFreeSlots());

            Room production = home.layout.rooms.First(r => r.GetRoomData().key == "production_green");
            Select(production);
            // The upgrade submit is expected to fail under full electricity; the window is closed
            // before the shop is used.
            Play.Run(PanelButton("ProductionRoomContextPanel", "upgradeAction"), Submit, "click Canvas/RoomUpgradesWindow/closeButton");
            Assert.Null(production.GetRoomData().currentUpgrade);

            int rooms = home.layout.rooms.Count;
            Select(home.layout.cells.OfType<EmptyRoomCell>().First());
            Play.Run("click " + Action);
            Pick("money_storage_room");
            // electricityReason flags the tile as blocked by power, so building money_storage_room
            // must not add a room.
            Assert.True(Tile("money_storage_room").electricityReason.activeSelf);
            Play.Run(Build);
            Assert.Equal(rooms, home.layout.rooms.Count);

            // The generator is the exception: it is built even with no free slots.
            Pick("electricity_room");
            Play.Run(Build);
            Assert.Equal(rooms + 1, home.layout.rooms.Count);
            int capacity = power.GetElectricityCapacity();
            Play.Run("seconds 241");
            // Once the 241 seconds pass, the generator adds 6 to capacity, and all 6 show as free
            // slots.
            Assert.Equal(capacity + 6, power.GetElectricityCapacity());
            Assert.Equal(6, power.GetElectricityFreeSlots());
        }

        // ------------------------------------------------------------------ locks

        [Fact]
        public void CountedLocksOpenAndCloseOnZeroAndTheirUpdaterShowsTheGatedButton()
        {
            Play.Scene(Boot.GameScene);
            LockManager locks = LockManager.Instance;
            GameObject button = Commands.Find("HUD/TopPanel/freeEmployeeSelectionButton");
            const string key = "UITopbarFreeEmployees";

            // A plain change shows or hides the gated button straight away.
            locks.ChangeLockState(key, false);
            Assert.False(button.activeSelf);
            locks.ChangeLockState(key, true);
            Assert.True(button.activeSelf);

            // Counted: two opens take two closes; the count stops at zero.
            locks.ChangeLockState(key, true, true);
            locks.ChangeLockState(key, false, true);
            Assert.True(button.activeSelf);
            locks.ChangeLockState(key, false, true);
            // This close has no open left to undo; the count must stay at zero, so the single open
            // after it reopens the lock.
            locks.ChangeLockState(key, false, true);
            Assert.False(button.activeSelf);
            locks.ChangeLockState(key, true, true);
            Assert.True(locks.GetLockState(key));
            Assert.True(button.activeSelf);

            // A plain change drops the count: one close shuts it.
            locks.ChangeLockState(key, true, true);
            locks.ChangeLockState(key, false);
            Assert.False(button.activeSelf);

            // The location's rooms, characters and trucks are open locks from the start.
            Assert.All(Location.Instance.currentLocationSettings.rooms, r => Assert.True(locks.GetLockState(r)));
            // UnlockWeapons starts closed, which the unlock room test relies on.
            Assert.False(locks.GetLockState("UnlockWeapons"));
        }

        [Fact]
        public void UnlockRoomOpensItsLockAndItsUpgradeOnesWhileItStands()
        {
            Play.Scene(Boot.GameScene);
            QuietAI();
            LockManager locks = LockManager.Instance;
            Select(Home().layout.cells.OfType<EmptyRoomCell>().First());
            Play.Run("click " + Action);
            Pick("unlock_room");
            Play.Run(Build);
            // The lock stays closed while the room is still being built.
            Assert.False(locks.GetLockState("UnlockWeapons"));

            Play.Run("seconds 241");
            // The finished room opens UnlockWeapons, and buying its upgrade must then open
            // UnlockArmor.
            Assert.True(locks.GetLockState("UnlockWeapons"));
            Room room = Home().layout.rooms.First(r => r.GetRoomData() is UnlockRoomData);
            Select(room);
            Play.Run(PanelButton("UnlockRoomContextPanel", "upgradeAction"), Submit);
            Assert.True(locks.GetLockState("UnlockArmor"));

            Play.Run(PanelButton("UnlockRoomContextPanel", "deleteAction"));
            // Deleting the room must close both locks again.
            Assert.False(locks.GetLockState("UnlockWeapons"));
            Assert.False(locks.GetLockState("UnlockArmor"));
        }
    }
}
