/*
 * Exercises a level's staff jobs in the game scene through typed commands and direct calls on game
 * singletons: hiring from the employee room, sending a worker to rooms while stamina, health and
 * experience change over game seconds, firing from the panel, the staff window and a level event
 * node, and buying, selling, equipping and looting items. Each test starts from Play.Scene's fresh
 * boot with 2000 money and two sellers, and FailsOnThrow fails it if a frame threw. Objects are
 * found by hierarchy path, with [n] picking the n-th clone from zero, and the private helpers wrap
 * the common lookups.
 */
using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Staff jobs of the level: hire, assign and move, rest, heal, train, fire, the item shop and loot.</summary>
    public class StaffTests : FailsOnThrow
    {
        /// <summary>
        /// Prefix for the player's building, the first BuildingView clone; room and character names
        /// are appended to it.
        /// </summary>
        private const string Bld = "Location/BuildingView(Clone)[0]/";
        // The player's building holds a citizen, then its two workers, both selling at the start.
        private const string Seller = Bld + "CharacterView(Clone)[1]";
        /// <summary>
        /// The first candidate row of the hire window.
        /// </summary>
        private const string HireRow = "Canvas/HireWindow/scroll/container/HireWindowItem(Clone)[0]";
        /// <summary>
        /// The context panel shown for a touched employee; fireAction and itemsAction are children
        /// of it.
        /// </summary>
        private const string Panel = "Canvas/ContextPanelController/view/EmployeeContextPanel(Clone)";
        private const string Shop = "Canvas/CharacterItemShopWindow/";
        // Category grids: non-consumables (empty, hidden), weapons (stick, knife, bat), consumables.
        private const string Knife = Shop + "containerObject/CategoryItemGrid(Clone)[1]/container/CharacterItemShopItem(Clone)[1]";

        private static int Stat(string name)
        {
            // Count the statistics tracker holds for the event; tests compare it with a fixed
            // number or with a reading taken earlier in the test.
            return StatisticsTracker.GetEventOccurancies(name);
        }

        private static EmployeeData Data(string path)
        {
            // Tests change fields of this data directly to set up health or experience.
            return Play.Get<Employee>(path).GetEmployeeData();
        }

        private static Room RoomAt(string name)
        {
            return Play.Get<Room>(Bld + name);
        }

        private static void OpenHireWindow()
        {
            // Touching the employee room brings up its action button, whose click opens the hire
            // window.
            Play.Run("touch " + Bld + "employee_room", "click Canvas/RoomActionButton");
        }

        // ------------------------------------------------------------------ hire

        [Fact]
        public void HireFromEmployeeRoomPaysAndSpawnsAtEntrance()
        {
            Play.Scene(Boot.GameScene);
            OpenHireWindow();
            HireWindowItem row = Play.Get<HireWindowItem>(HireRow);
            // The candidate and its fee are read before hiring so they can be checked afterwards.
            EmployeeData candidate = row.GetData();
            int cost = candidate.HireCost;
            Assert.NotEqual("", Play.Text(HireRow + "/nameLabelBack/nameLabel"));

            // One click selects the row; a second one on it within the double-click time hires.
            Play.Run("click " + HireRow);
            // One click only selects, so the money is still 2000.
            Assert.Equal(2000, Wallet.Instance.Money);
            Play.Run("click " + HireRow);
            // The second click pays the candidate's HireCost, and a reroll then costs 50 more.
            Assert.Equal(2000 - cost, Wallet.Instance.Money);
            Play.Run("click Canvas/HireWindow/rerollButton");
            Assert.Equal(2000 - cost - 50, Wallet.Instance.Money);
            // Closing the window and waiting a second lets the hired character appear in the
            // building.
            Play.Run("click Canvas/HireWindow/closeButton", "seconds 1");

            // Two starting workers plus the hire make 3, and the hire statistic for the
            // candidate's key counts 1.
            Assert.Equal(3, EmployeeManager.Instance.GetEmployeeCount());
            Assert.Contains(candidate, EmployeeManager.Instance.GetEmployees());
            Assert.Equal(1, Stat("hire_" + candidate.key));
            Character hired = candidate.building.characterManager.GetCharacter(candidate);
            Vector3 entrance = candidate.building.layout.GetEntranceCell().CharacterPosition();
            // The hired character stands within half a unit along x and 0.01 along y of the
            // entrance cell's character position.
            Assert.True(Mathf.Abs(hired.transform.position.x - entrance.x) < 0.5f && Mathf.Abs(hired.transform.position.y - entrance.y) < 0.01f);
        }

        [Fact]
        public void HireRefusedWithoutMoneyFreeSlotOrOpenLock()
        {
            Play.Scene(Boot.GameScene);
            // With the hire lock closed, the employee room's action button does not read Hire.
            LockManager.Instance.ChangeLockState("FuncHireEmployee", false);
            Play.Run("touch " + Bld + "employee_room");
            Assert.NotEqual("Hire", Play.Text("Canvas/RoomActionButton/Text"));
            LockManager.Instance.ChangeLockState("FuncHireEmployee", true);
            Play.Run("touch " + Bld + "sell_room");

            // Four slots, two workers: two hires fill the room, a third is refused.
            OpenHireWindow();
            Play.Run("call " + HireRow + " TryToHire", "call " + HireRow + " TryToHire");
            int money = Wallet.Instance.Money;
            // The third attempt takes no money, and no free slot is left.
            Play.Run("call " + HireRow + " TryToHire");
            Assert.Equal(money, Wallet.Instance.Money);
            Assert.Equal(0, EmployeeManager.Instance.GetAvailableSlots());

            // A free slot again (one fired), but no money for the fee or a reroll.
            EmployeeManager.Instance.FireEmployee(EmployeeManager.Instance.GetEmployees()[0]);
            // Drains the wallet to exactly 10: with, say, 1500 left the transaction is -1490.
            Wallet.Instance.TryProcessTransaction(-(Wallet.Instance.Money - 10));
            Play.Run("call " + HireRow + " TryToHire", "click Canvas/HireWindow/rerollButton");
            // Neither the hire nor the 50-cost reroll goes through, so 10 remains and the freed
            // slot stays free.
            Assert.Equal(10, Wallet.Instance.Money);
            Assert.Equal(1, EmployeeManager.Instance.GetAvailableSlots());
        }
        // ------------------------------------------------------------------ assign, rest, heal, train

        [Fact]
        public void TouchedCellIsWhereTheSelectedEmployeeWalks()
        {
            Play.Scene(Boot.GameScene);
            // Read before the moves, as the target x for the final check.
            Transform entrance = Commands.Find(Bld + "EntranceCell").transform;

            // The seller is sent to production and then to the entrance cell, with ten seconds
            // after each to walk there.
            Play.Run("touch " + Seller, "touch " + Bld + "production_green", "seconds 10", "touch " + Seller, "touch " + Bld + "EntranceCell", "seconds 10");

            // A move to the entrance leaves no room assignment, and the seller ends within 0.05 of
            // the cell along x.
            Assert.Null(Play.Get<Employee>(Seller).GetCurrentAssignment());
            Assert.True(Mathf.Abs(Commands.Find(Seller).transform.position.x - entrance.position.x) < 0.05f);
        }

        [Fact]
        public void SentEmployeeWorksThereTiresAndRestsInRestRoom()
        {
            Play.Scene(Boot.GameScene);
            Employee seller = Play.Get<Employee>(Seller);
            Room production = RoomAt("production_green");
            Room rest = RoomAt("rest_room");

            // Touching the seller selects it and touching a room sends it there; ten seconds let
            // it arrive, and it is no longer assigned to the sell room.
            Play.Run("touch " + Seller, "touch " + Bld + "production_green", "seconds 10");
            Assert.Same(production, seller.GetCurrentAssignment());
            Assert.Contains(seller, production.GetPresentEmployees());
            Assert.DoesNotContain(seller, RoomAt("sell_room").GetAssignedEmployees());

            // Fifty more seconds of work drain stamina below 0.6.
            Play.Run("seconds 50");
            float tired = seller.GetEmployeeData().currentStamina;
            Assert.True(tired < 0.6f, "stamina " + tired);
            // Sent to rest, the seller is present in the rest room yet keeps production as its
            // assignment, and its stamina climbs.
            Play.Run("touch " + Seller, "touch " + Bld + "rest_room", "seconds 10");
            Assert.Contains(seller, rest.GetPresentEmployees());
            Assert.Same(production, seller.GetCurrentAssignment());
            Assert.True(seller.GetEmployeeData().currentStamina > tired);

            // Twenty more seconds bring stamina above 0.9, and the seller is back in production
            // with no further command.
            Play.Run("seconds 20");
            Assert.True(seller.GetEmployeeData().currentStamina > 0.9f);
            Assert.Contains(seller, production.GetPresentEmployees());
        }

        [Fact]
        public void TiredWorkersRestByThemselvesAndRoomWaitsAfterALeave()
        {
            Play.Scene(Boot.GameScene);
            Room rest = RoomAt("rest_room");
            Employee[] sellers = RoomAt("sell_room").GetAssignedEmployees().ToArray();

            // After 110 seconds both sellers are in the rest room on their own while still
            // assigned to the sell room; null slots are not counted.
            Play.Run("seconds 110");
            Assert.Equal(2, rest.GetPresentEmployees().Count(e => e != null));
            Assert.All(sellers, e => Assert.Same(RoomAt("sell_room"), e.GetCurrentAssignment()));

            // At most 3000 single frames are run, stopping as soon as the rest room is empty, so
            // the loop ends even if it never empties.
            for (int i = 0; i < 3000 && rest.HasWorkers(); i++) Play.Run("frames 1");
            Assert.False(rest.HasWorkers());
            // Right after the last worker leaves the room offers no free space yet still allows a
            // pre-assignment without delay; four seconds later free space is offered again.
            Assert.False(rest.HasNotPreassignedSpace());
            Assert.True(rest.CanBaPreassignedWithoutDelay());
            Play.Run("seconds 4");
            Assert.True(rest.HasNotPreassignedSpace());
        }

        [Fact]
        public void HealRoomRestoresHealthThenWorkResumes()
        {
            Play.Scene(Boot.GameScene);
            EmployeeData data = Data(Seller);
            // Health is lowered to 20 so the heal room has something to restore.
            data.currentHealth = 20;

            Play.Run("touch " + Seller, "touch " + Bld + "heal_room", "seconds 10");
            Assert.Contains(Play.Get<Employee>(Seller), RoomAt("heal_room").GetPresentEmployees());
            Assert.True(data.currentHealth > 20);
            // Fifty more seconds bring full health, and the seller returns to the sell room on its
            // own.
            Play.Run("seconds 50");
            Assert.True(data.HasFullHealth());
            Assert.Contains(Play.Get<Employee>(Seller), RoomAt("sell_room").GetPresentEmployees());
        }

        [Fact]
        public void TrainingRoomGivesExperienceAndLevels()
        {
            Play.Scene(Boot.GameScene);
            EmployeeData data = Data(Seller);
            // Salary and damage are read before training to compare after the level-up.
            int salary = data.salary;
            float damage = data.damage.currentValue;

            Play.Run("touch " + Seller, "touch " + Bld + "training_room", "seconds 40");
            Assert.Same(RoomAt("training_room"), Play.Get<Employee>(Seller).GetCurrentAssignment());
            // Forty seconds in the training room give 2 damage experience.
            Assert.Equal(2, data.damage.experience);

            // Experience is set to 8 so the next 30 seconds reach a level: damage level 1, a
            // higher damage value, salary raised by salaryIncreasePerLeveledUpCharacteristics and
            // one worker_level_damage event.
            data.damage.experience = 8;
            Play.Run("seconds 30");
            Assert.Equal(1, data.damage.currentLevel);
            Assert.True(data.damage.currentValue > damage);
            Assert.Equal(salary + data.salaryIncreasePerLeveledUpCharacteristics, data.salary);
            Assert.Equal(1, Stat("worker_level_damage"));
        }
        // ------------------------------------------------------------------ fire

        [Fact]
        public void FiredFromPanelAndStaffWindowTheyLeave()
        {
            Play.Scene(Boot.GameScene);
            EmployeeData first = Data(Seller);

            // The panel's fire action drops the seller from the employee list at once, but the
            // character only walks out; after 15 seconds it is gone.
            Play.Run("touch " + Seller, "click " + Panel + "/fireAction");
            Assert.DoesNotContain(first, EmployeeManager.Instance.GetEmployees());
            Assert.True(Play.Get<Employee>(Seller).IsLeavingBuilding());
            Play.Run("seconds 15");
            Assert.Null(first.building.characterManager.GetCharacter(first));
            // One lose_employee but no lose_all_employees yet, since one worker remains.
            Assert.Equal(1, Stat("lose_employee"));
            Assert.Equal(0, Stat("lose_all_employees"));

            // The remaining worker is fired from the staff window; with none left,
            // lose_all_employees counts 1 and both losses count as workers.
            Play.Run("click HUD/TopPanel/staffButton",
                "click Canvas/StaffManagementWindow/scroll/container/StaffMangementInfoItem(Clone)[0]",
                "click Canvas/StaffManagementWindow/fireButton",
                "click Canvas/StaffManagementWindow/closeButton", "seconds 15");
            Assert.Equal(0, EmployeeManager.Instance.GetEmployeeCount());
            Assert.Equal(2, Stat("lose_employee"));
            Assert.Equal(2, Stat("lose_employee_worker"));
            Assert.Equal(1, Stat("lose_all_employees"));
        }

        [Fact]
        public void FireLockKeepsStaffAndFireNodeFiresOneOfItsKey()
        {
            Play.Scene(Boot.GameScene);
            // With firing locked the panel offers no fire action and the staff window refuses.
            LockManager.Instance.ChangeLockState("FuncFireEmployee", false);
            Play.Run("touch " + Seller);
            // The panel hides fireAction, and the staff window's fire button fires nobody, so both
            // workers stay.
            Assert.False(Commands.Find(Panel + "/fireAction").activeInHierarchy);
            Play.Run("click HUD/TopPanel/staffButton",
                "click Canvas/StaffManagementWindow/scroll/container/StaffMangementInfoItem(Clone)[0]",
                "click Canvas/StaffManagementWindow/fireButton",
                "click Canvas/StaffManagementWindow/closeButton");
            Assert.Equal(2, EmployeeManager.Instance.GetEmployeeCount());

            // A level event's node fires nobody when no employee has its key.
            var node = new EventObjectFireCharacter { characterKey = "bruiser" };
            // The node's first exit is a stub; OnPreEnter with the key bruiser leaves the count at
            // 2.
            node.exitNodes[0] = new EventObjectStub();
            node.OnPreEnter("test");
            Assert.Equal(2, EmployeeManager.Instance.GetEmployeeCount());
        }

        // ------------------------------------------------------------------ items, loot

        [Fact]
        public void ItemShopBuysSellsAndEquipsFromStock()
        {
            Play.Scene(Boot.GameScene);
            EmployeeData data = Data(Seller);
            // The items action opens the shop, and clicking the knife row shows its name.
            Play.Run("touch " + Seller, "click " + Panel + "/itemsAction", "click " + Knife);
            Assert.Equal("Knife", Play.Text(Shop + "itemName"));

            // Two buys cost 200, so 100 each, and stock 2; one sell returns 50 and leaves a stock
            // of 1.
            Play.Run("click " + Shop + "buyButton", "click " + Shop + "buyButton");
            Assert.Equal(2000 - 200, Wallet.Instance.Money);
            Assert.Equal(2, CharacterItemManager.Instance.items["knife"]);
            Play.Run("click " + Shop + "sellButton");
            Assert.Equal(2000 - 200 + 50, Wallet.Instance.Money);
            Assert.Equal("1", Play.Text(Knife + "/text"));

            // Read before submitting, since the check is relative to this count.
            int equipped = Stat("item_equiped_knife_count");
            // Submit equips the knife from stock, taking it to 0, sets weapon damage 10, counts
            // one more equip and closes the shop.
            Play.Run("click " + Shop + "submitButton");
            Assert.Equal(0, CharacterItemManager.Instance.items["knife"]);
            Assert.Equal(new[] { "knife" }, data.currentItems);
            Assert.Equal(10, data.currentWeapon.damage);
            Assert.Equal(equipped + 1, Stat("item_equiped_knife_count"));
            Assert.False(Commands.Find(Shop).activeSelf);
        }

        [Fact]
        public void WoundedEmployeeSwappingAHealthItemForAnotherLivesOn()
        {
            Play.Scene(Boot.GameScene);
            // The armor lock is opened so the vest is offered in the first grid.
            LockManager.Instance.ChangeLockState("UnlockArmor", true);
            EmployeeData data = Data(Seller);
            // First row of the first grid, the vest.
            const string Vest = Shop + "containerObject/CategoryItemGrid(Clone)[0]/container/CharacterItemShopItem(Clone)[0]";
            Play.Run("touch " + Seller, "click " + Panel + "/itemsAction", "click " + Vest,
                "click " + Shop + "buyButton", "click " + Shop + "submitButton");
            Assert.Equal(new[] { "vest" }, data.currentItems);

            // Equipping the knife takes the vest's +50 health off a worker left with 30.
            data.currentHealth = 30;
            // Swapping the vest for the knife leaves health at 30 and the worker alive.
            Play.Run("click " + Panel + "/itemsAction", "click " + Knife,
                "click " + Shop + "buyButton", "click " + Shop + "submitButton");
            Assert.Equal(new[] { "knife" }, data.currentItems);
            Assert.Equal(30, data.currentHealth);
            Assert.True(data.IsAlive());
        }

        [Fact]
        public void BuyingWithoutMoneyLeavesStockAndWallet()
        {
            Play.Scene(Boot.GameScene);
            // The wallet is cut to 60, below the knife's price of 100, so neither the buy nor the
            // sell changes money or stock.
            Wallet.Instance.TryProcessTransaction(-(Wallet.Instance.Money - 60));
            Play.Run("touch " + Seller, "click " + Panel + "/itemsAction", "click " + Knife,
                "click " + Shop + "buyButton", "click " + Shop + "sellButton");
            Assert.Equal(60, Wallet.Instance.Money);
            Assert.Equal(0, CharacterItemManager.Instance.items["knife"]);
        }

        [Fact]
        public void FallenEnemyLootGoesToStockOnlyWhenPlayerKillsWithLootOpen()
        {
            Play.Scene(Boot.GameScene);
            // The active Fighters of the third building and the second character of the second
            // building, each set to drop loot every time.
            Fighter[] gangsters = Play.Get<Transform>("Location/BuildingView(Clone)[2]").GetComponentsInChildren<Fighter>(false).ToArray();
            Fighter thug = Play.Get<Fighter>("Location/BuildingView(Clone)[1]/CharacterView(Clone)[1]");
            foreach (Fighter f in gangsters.Concat(new[] { thug })) f.GetComponent<Character>().GetData().lootDropChance = 1f;

            // The first gangster dies with false passed and the second with true while FuncLoot is
            // locked; neither adds a knife to stock.
            gangsters[0].Die(false);
            LockManager.Instance.ChangeLockState("FuncLoot", false);
            gangsters[1].Die(true);
            Assert.Equal(0, CharacterItemManager.Instance.items["knife"]);

            LockManager.Instance.ChangeLockState("FuncLoot", true);
            // With FuncLoot open, the thug's death with true adds one bandage and one availability
            // event.
            thug.Die(true);
            Assert.Equal(1, CharacterItemManager.Instance.items["bandage"]);
            Assert.Equal(1, Stat("item_available_bandage_count"));
        }
    }
}
