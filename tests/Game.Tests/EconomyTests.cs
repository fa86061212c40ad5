using System.Linq;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The economy of a level (default_location): produce, store, sell, trucks, research, money,
    /// statistics. The player's building holds the two workers (both start in the shop).
    /// </summary>
    public class EconomyTests : FailsOnThrow
    {
        private const string Hideout = "Location/BuildingView(Clone)[0]/";

        private static Building Player => Location.Instance.layout.GetBuildings()[0];

        private static StorageRoom Storage => Player.layout.GetRooms<StorageRoom>()[0];

        /// <summary>Both workers leave the shop for the production room (touch one, touch the room).</summary>
        private static void StaffProduction()
        {
            Play.Run("touch " + Hideout + "CharacterView(Clone)[1]", "touch " + Hideout + "production_green",
                "touch " + Hideout + "CharacterView(Clone)[2]", "touch " + Hideout + "production_green");
        }

        [Fact]
        public void StaffedProductionRoomMakesGreenThatWorkersCarryToStorage()
        {
            Play.Scene(Boot.GameScene);
            StaffProduction();

            Play.Run("seconds 40", "touch " + Hideout + "storage_room");

            Assert.True(StatisticsTracker.GetEventOccurancies("produce_Green") >= 10);
            int stored = int.Parse(Play.Text("Canvas/ContextPanelController/view/StorageRoomContextPanel(Clone)/greenLabel"));
            Assert.True(stored > 0 && stored == Storage.GetStorageData().storage.GetCount(StoragableType.Green));
        }

        [Fact]
        public void FullStorageHaltsProductionWithAWarning()
        {
            Play.Scene(Boot.GameScene);
            Assert.Equal(0, Storage.TryAddItem(StoragableType.Purple, 80));
            StaffProduction();

            // The warning comes once the room's wait reaches a game day (120 s), counted by both
            // workers (60 s), and shows for a tenth of a day.
            string said = Play.Run("seconds 65", "print Canvas/NotificationPanel");

            Assert.Contains("nt_no_storage_space".Localize(), said);
            Assert.Equal(0, StatisticsTracker.GetEventOccurancies("produce_Green"));
        }

        private const string StoragePanel = "Canvas/ContextPanelController/view/StorageRoomContextPanel(Clone)/";

        [Fact]
        public void StorageRacksHoldOneProductEachAndClearEmptiesTheLightest()
        {
            Play.Scene(Boot.GameScene);
            // Eight racks of ten: Green fills 10, 10, 5; Purple gets the five racks left.
            Assert.Equal(0, Storage.TryAddItem(StoragableType.Green, 25));
            Assert.Equal(10, Storage.TryAddItem(StoragableType.Purple, 60));
            // Taking starts at the last rack: 10, 8 are left.
            Assert.Equal(0, Storage.TryGetItem(StoragableType.Green, 7));

            Play.Run("touch " + Hideout + "storage_room", "click " + StoragePanel + "upgradeAction");

            Assert.Equal("10", Play.Text(StoragePanel + "greenLabel"));
            Assert.Equal("50", Play.Text(StoragePanel + "purpleLabel"));
            Assert.Equal(10, StatisticsTracker.GetEventOccurancies("product_amount_Green"));

            // Locked (FuncClearStorage), the panel offers no clear button.
            LockManager.Instance.ChangeLockState("FuncClearStorage", false);
            Play.Run("touch " + Hideout + "storage_room", "touch " + Hideout + "storage_room");
            Assert.True(Commands.Find(StoragePanel + "deleteAction").activeInHierarchy);
            Assert.False(Commands.Find(StoragePanel + "upgradeAction").activeInHierarchy);
        }

        private const string SellPanel = "Canvas/ContextPanelController/view/SellRoomContextPanel(Clone)/";

        [Fact]
        public void ShopSellsInTheRoomsOrderAndTheSalesFeedTheTask()
        {
            Play.Scene(Boot.GameScene);
            Storage.TryAddItem(StoragableType.Green, 10);
            Storage.TryAddItem(StoragableType.Purple, 10);

            // Purple moves up to the first slot; Green, now second, is switched off.
            Play.Run("touch " + Hideout + "sell_room", "click " + SellPanel + "moveUp1", "click " + SellPanel + "productActivation1");
            Assert.Equal("$35", Play.Text(SellPanel + "sellRate0"));
            string said = Play.Run("seconds 70", "print Canvas/NotificationPanel");

            int sold = StatisticsTracker.GetEventOccurancies("sell_Purple");
            Assert.True(sold >= 3, "sold " + sold);
            Assert.Equal(0, StatisticsTracker.GetEventOccurancies("sell_Green"));
            Assert.Equal(2000 + 35 * sold, Wallet.Instance.Money);
            // The level's task "sell 3" counts sell_any and ends with its notification.
            Assert.Contains("nt_task_sell_done".Localize(), said);
        }

        [Fact]
        public void PanickedBuyerAttacksTheSeller()
        {
            Play.Scene(Boot.GameScene);
            // A researched Purple that always panics (stacked on the default one).
            ProductManager.Instance.GetPersistantData().products[StoragableType.Purple].Add(new ProductData { productType = StoragableType.Purple, panicChance = 1f });
            Storage.TryAddItem(StoragableType.Purple, 10);

            // The first sale comes within a minute; its buyer panics at once.
            string said = "";
            for (int i = 0; i < 20 && !said.Contains("nt_angry_junkie".Localize()); i++) said = Play.Run("seconds 5", "print Canvas/NotificationPanel");

            Assert.Contains("nt_angry_junkie".Localize(), said);
            Play.Run("seconds 5");
            Assert.Contains(Object.FindObjectsOfType<Employee>(), e => e.GetEmployeeData().fraction == 1 && e.GetEmployeeData().currentHealth < 100);
        }

        [Fact]
        public void PriorityWindowPausesTheTopProductUnlessLocked()
        {
            Play.Scene(Boot.GameScene);
            SellRoomData data = Player.layout.GetRooms<SellRoom>()[0].sellRoomData;

            Play.Run("touch " + Hideout + "sell_room", "click " + SellPanel + "setupAction", "key Option1");

            Assert.False(data.sellSetup[data.sellOrder[0]]);
            Assert.True(data.sellSetup[data.sellOrder[1]]);

            LockManager.Instance.ChangeLockState("FuncSellOrder", false);
            Play.Run("key Cancel", "touch " + Hideout + "sell_room", "touch " + Hideout + "sell_room");
            Assert.True(Commands.Find(SellPanel + "deleteAction").activeInHierarchy);
            Assert.False(Commands.Find(SellPanel + "setupAction").activeInHierarchy);
        }

        private const string TruckShopRow = "Canvas/TruckShopWindow/scroll/container/TruckShopWindowItem(Clone)";
        private const string TruckPanel = "Canvas/ContextPanelController/view/TruckViewContextPanel(Clone)/";

        /// <summary>The garage's action opens the truck shop; the first row is picked and hired.</summary>
        private static string BuyTruck()
        {
            return Play.Run("touch " + Hideout + "garage_room", "click Canvas/RoomActionButton", "click " + TruckShopRow,
                "click Canvas/TruckShopWindow/hireButton");
        }

        /// <summary>The corner shop (building 1) becomes the player's, as a won fight leaves it, and gets a storage room.</summary>
        private static Building CaptureCornerShop()
        {
            Building shop = Location.Instance.layout.GetBuildings()[1];
            shop.ChangeFraction(1);
            Assert.NotNull(shop.layout.TryPlaceRoom(shop.layout.cells[6], Database<RoomData>.GetInstance().GetItem("storage_room"), true));
            return shop;
        }

        [Fact]
        public void BoughtTruckCarriesStockToTheOtherShop()
        {
            Play.Scene(Boot.GameScene);
            Building shop = CaptureCornerShop();
            Storage.TryAddItem(StoragableType.Green, 20);

            BuyTruck();

            Assert.Equal(1600, Wallet.Instance.Money);
            Assert.Equal(1, StatisticsTracker.GetEventOccurancies("hire_truck_delivery_truck"));
            Play.Run("seconds 20");
            Assert.True(shop.storageManager.GetRawCount(StoragableType.Green) > 0);
        }

        [Fact]
        public void TruckShopRefusesWithoutAFreeSlotOrMoney()
        {
            Play.Scene(Boot.GameScene);
            BuyTruck();
            // The new truck drives to its base point: busy, it fills the garage's one slot.
            Play.Run("touch " + Hideout + "garage_room");
            BuyTruck();
            Assert.Equal(1600, Wallet.Instance.Money);

            // Parked and idle it frees the slot, but the money is short now.
            Play.Run("key Cancel", "seconds 10", "touch " + Hideout + "garage_room");
            Wallet.Instance.TryProcessTransaction(-1300);
            BuyTruck();
            Assert.Equal(300, Wallet.Instance.Money);
            Assert.Single(TruckManager.Instance.GetDeliveryTruckViews());
        }

        [Fact]
        public void TruckPanelSetsTheLoadTypesAndFiresTheTruck()
        {
            Play.Scene(Boot.GameScene);
            Building shop = CaptureCornerShop();
            Storage.TryAddItem(StoragableType.Green, 20);
            BuyTruck();

            // Green off: the truck has nothing to carry.
            Play.Run("touch Location/TruckView(Clone)", "click " + TruckPanel + "item0", "seconds 20");
            DeliveryTruck truck = TruckManager.Instance.GetDeliveryTruckViews().Keys.Single();
            Assert.False(truck.deliverySettings.loadType[0]);
            Assert.Equal(0, shop.storageManager.GetRawCount(StoragableType.Green));

            Play.Run("click " + TruckPanel + "fireAction", "seconds 20");
            Assert.Empty(TruckManager.Instance.GetDeliveryTruckViews());
            Assert.Null(Commands.Find("Location/TruckView(Clone)"));
        }

        private const string Research = "Canvas/ResearchWindow/buttonControls/";

        [Fact]
        public void StaffedResearchRoomYieldsAStackedProductThatCanBeReverted()
        {
            Play.Scene(Boot.GameScene);
            Play.Run("touch " + Hideout + "CharacterView(Clone)[1]", "touch " + Hideout + "research_room", "seconds 5");

            Play.Run("click HUD/TopPanel/researchButton", "click " + Research + "startResearchButton", "key Cancel");
            Assert.Equal(1500, Wallet.Instance.Money);
            Play.Run("seconds 45", "click HUD/TopPanel/researchButton", "click " + Research + "applyResearchButton");

            Assert.Equal(1, StatisticsTracker.GetEventOccurancies("research_Green"));
            // green_plus (+$10) stacked on default_green ($20).
            Assert.Equal(30, ProductManager.Instance.GetProductData(StoragableType.Green).productPrice);
            // The room's panel shows its healing value (0), not its poisoning damage (5).
            Play.Run("key Cancel", "touch " + Hideout + "production_green", "click HUD/TopPanel/researchButton");
            Assert.Equal("0", Play.Text("Canvas/ContextPanelController/view/ProductionRoomContextPanel(Clone)/healingValueLabel"));

            // Revert takes it back out as a pending result; cancel drops it (the cost stays paid).
            Play.Run("click " + Research + "revertResearchButton");
            Assert.Equal(20, ProductManager.Instance.GetProductData(StoragableType.Green).productPrice);
            Assert.Equal("$20", Play.Text("HUD/TopPanel/prodLabel0"));
            Assert.NotNull(ProductManager.Instance.GetResearchedProductData());
            Play.Run("click " + Research + "cancelResearchButton");
            Assert.Null(ProductManager.Instance.GetCurrentResearch());
            Assert.Equal(1500, Wallet.Instance.Money);
        }

        [Fact]
        public void ResearchWithoutTheMoneyIsRefused()
        {
            Play.Scene(Boot.GameScene);
            Wallet.Instance.TryProcessTransaction(-1800);

            string said = Play.Run("click HUD/TopPanel/researchButton", "click " + Research + "startResearchButton", "print Canvas/InfoMessage");

            Assert.Contains("nt_not_enough_money".Localize(), said);
            Assert.Equal(200, Wallet.Instance.Money);
            Assert.Null(ProductManager.Instance.GetCurrentResearch());
        }

        [Fact]
        public void WalletRefusesDebtUnlessAllowedAndKeepsToTheCap()
        {
            Play.Scene(Boot.GameScene);
            Wallet wallet = Wallet.Instance;

            Assert.False(wallet.TryProcessTransaction(-2500));
            Assert.Equal(2000, wallet.Money);
            Assert.True(wallet.TryProcessTransaction(-2500, true));
            Assert.Equal(-500, wallet.Money);
            // The balance statistic follows the money (Update); its maximum stays (Max).
            Assert.Equal(-500, StatisticsTracker.GetEventOccurancies("money_balance"));
            Assert.Equal(2000, StatisticsTracker.GetEventOccurancies("max_money"));
            // Income stops at the cap (the default vault's 10000).
            Assert.True(wallet.TryProcessTransaction(20000));
            Assert.Equal(10000, wallet.Money);
            Assert.Equal(10000, StatisticsTracker.GetEventOccurancies("max_money"));

            // A money storage room (in the hideout's free cell) adds its 20000.
            EmptyRoomCell free = Player.layout.cells.OfType<EmptyRoomCell>().First();
            Assert.NotNull(Player.layout.TryPlaceRoom(free, Database<RoomData>.GetInstance().GetItem("money_storage_room"), true));
            Play.Run("frames 2");
            Assert.Equal(30000, wallet.MoneyCap);
            wallet.TryProcessTransaction(50000);
            Assert.Equal(30000, wallet.Money);
        }

        [Fact]
        public void DailySalariesArePaidAndTheMoneyWindowShowsTheDays()
        {
            Play.Scene(Boot.GameScene);
            int salaries = EmployeeManager.Instance.GetTotalSallary();

            Play.Run("seconds 121", "click HUD/TopPanel/moneyButton");

            Assert.Equal(salaries, StatisticsTracker.GetEventOccurancies("pay_salary"));
            Assert.Equal(2000 - salaries, Wallet.Instance.Money);
            Assert.Equal("$" + (2000 - salaries) + " / $10000", Play.Text("Canvas/MoneyWindow/currentMoney"));
            Assert.Equal("$" + salaries, Play.Text("Canvas/MoneyWindow/yestardaySpends"));
            Assert.Equal("2 " + "ui_day".Localize(), Play.Text("Canvas/MoneyWindow/lastDay"));
            // One histogram bar a day (the balances at each day's start).
            Assert.Equal(2, Wallet.Instance.GetPerDayIncome().Count);
            Assert.Equal(2, Commands.Find("Canvas/MoneyWindow/histogramChart").GetComponentsInChildren<UnityEngine.UI.Image>(true).Count(i => i.name == "histogramPart(Clone)"));
        }
    }
}
