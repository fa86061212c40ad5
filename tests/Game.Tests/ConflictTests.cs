/*
 * Runs the game scene through scripted UI commands and direct calls on singletons, then checks
 * building owners, live staff counts, the music theme, the wallet and statistics counters. Each
 * test loads a fresh game scene first, so the helpers that read Location, StatisticsTracker and
 * MusicController assume that scene is loaded. Until advances simulated time and fails once its
 * budget runs out, so every wait is bounded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Start;
using Start.Scenes;
using Torretix.Input;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Conflict jobs in the default level (hideout = player, corner shop = neutral, gang house =
    /// AI gang 2): attack and move staff between buildings, fights, the AI gangs, police raids.
    /// </summary>
    public class ConflictTests : FailsOnThrow
    {
        /// <summary>
        /// Reads the layout on every call instead of caching it, so it stays valid across the fresh
        /// scene each test loads.
        /// </summary>
        private static Building Bld(int i) { return Location.Instance.layout.GetBuildings()[i]; }

        /// <summary>
        /// Some keys count occurrences, but "bribe" is compared with an amount (100), so the value
        /// can be a sum.
        /// </summary>
        private static int Stat(string key) { return StatisticsTracker.GetEventOccurancies(key); }

        /// <summary>
        /// Reads the field by its name string through Kit.Read, so renaming it breaks the theme
        /// checks only at run time.
        /// </summary>
        private static string Theme { get { return (string)Kit.Read(MusicController.Instance, "currentTheme"); } }

        private static int Staff(Building b, int fraction)
        {
            // Dead employees may still sit in the character manager, so they are filtered out;
            // Staff(Bld(0), 1) falls from 2 to 0 once both workers have left.
            return b.characterManager.GetCharacters<Employee>().Count(e => e.GetEmployeeData().fraction == fraction && e.GetEmployeeData().IsAlive());
        }

        /// <summary>Lets game time pass, ten frames at a time, until the condition holds.</summary>
        private static void Until(Func<bool> done, float seconds = 60f)
        {
            // t counts game seconds, ten frame steps per pass; the condition is tested before any
            // frames run, so an already true condition costs no time.
            for (float t = 0; !done(); t += 10 * EngineLoop.FrameStep)
            {
                // Checked before each step, so the test fails on the first pass where t has
                // reached the budget, 60 s by default.
                Assert.True(t < seconds, "timed out");
                Play.Run("frames 10");
            }
        }

        private static void Attack(int building)
        {
            // Targets the building view by index, picks every available character, then presses
            // start.
            Play.Run("call Location/BuildingView(Clone)[" + building + "] OnAttackClicked",
                "call Canvas/AttackWindow SelectAll",
                "click Canvas/AttackWindow/startTransitionButton");
        }

        [Fact]
        public void AttackSendsTheChosenByCarTheWinnerTakesTheBuildingAndMoveBringsThemBack()
        {
            Play.Scene(Boot.GameScene);
            Building shop = Bld(1);

            Attack(1);
            Assert.False(Commands.Find("Canvas/AttackWindow").activeSelf);
            // The attackers travel in the car keyed raid_car_1, and while they travel the hideout
            // has no live fraction-1 staff.
            Until(() => UnityEngine.Object.FindObjectsOfType<TruckView>().Any(t => t.GetTruck().key == "raid_car_1"));
            Assert.Equal(0, Staff(Bld(0), 1));
            Until(() => shop.fightingManager.IsFighting());
            Assert.Equal("BattleTheme", Theme);
            // Capture is detected by the building's fraction flipping to the player's, 1.
            Until(() => shop.fraction == 1);

            Assert.Equal("MainTheme", Theme);
            // Both attackers survive and stay in the captured shop.
            Assert.Equal(2, Staff(shop, 1));
            Assert.Equal(1, Stat("capture_bld_corner_shop"));
            Assert.Equal(1, Stat("capture_neutral_building"));
            Assert.Equal(1, Stat("kill_neutral"));
            Assert.True(Commands.Find("Location/BuildingView(Clone)[1]/moveButton").activeSelf);

            // Both go home again: move-here on the hideout, by car, with no fight.
            Play.Run("call Location/BuildingView(Clone)[0] MoveHereClicked",
                "call Canvas/MoveCharactersWindow SelectAll",
                "click Canvas/MoveCharactersWindow/startTransitionButton");
            // Going home raises no fight, because the hideout is the player's own.
            Until(() => Staff(Bld(0), 1) == 2);
            Assert.False(Bld(0).fightingManager.IsFighting());
            Assert.Equal(0, Staff(shop, 1));
            Assert.Equal("MainTheme", Theme);
        }

        [Fact]
        public void NobodyChosenOrAClosedLockSendsNobody()
        {
            Play.Scene(Boot.GameScene);
            Play.Run("call Location/BuildingView(Clone)[1] OnAttackClicked");
            // With nobody selected the start button is disabled, but the Option1 key below still
            // reaches the start path.
            Assert.False(Play.Get<Button>("Canvas/AttackWindow/startTransitionButton").interactable);

            Play.Run("key Option1", "frames 20");
            Assert.Equal("Select characters first", Play.Text("Canvas/InfoMessage/message"));
            Assert.True(Commands.Find("Canvas/AttackWindow").activeSelf);
            // The refused start leaves the window open and creates no movement.
            Assert.False(MovementTransactionManager.HasAnyActiveMovementTransaction());
            Assert.Equal(2, Staff(Bld(0), 1));

            // A level event closes attacking and moving: the buttons go, the entrance offers neither.
            LockManager.Instance.ChangeLockState("FuncAttackBuilding", false);
            LockManager.Instance.ChangeLockState("FuncMoveEmployees", false);
            // One frame lets the views react to the lock changes.
            Play.Run("frames 1");
            Assert.False(Commands.Find("Location/BuildingView(Clone)[1]/attackButton").activeSelf);
            Assert.False(Commands.Find("Location/BuildingView(Clone)[0]/moveButton").activeSelf);
            Assert.Equal(ActionAvailability.UNAVAILABLE, Bld(1).layout.GetEntranceCell().IsAttackAvailable());
            Assert.Equal(ActionAvailability.UNAVAILABLE, Bld(0).layout.GetEntranceCell().IsMoveAvailable());
        }

        [Fact]
        public void RangedWeaponHitsWithItsOwnDamageOnly()
        {
            Play.Scene(Boot.GameScene);
            foreach (Employee e in Bld(0).characterManager.GetCharacters<Employee>()) e.GetEmployeeData().SetItem("pistol");
            // The first employee in the corner shop serves as the measured target.
            CharacterData thug = Bld(1).characterManager.GetCharacters<Employee>()[0].GetEmployeeData();

            Attack(1);
            var hits = new List<float>();
            float hp = thug.currentHealth;
            Until(() =>
            {
                // Records each drop between ten-frame steps; two hits in one step would be summed,
                // which still leaves a multiple of 20.
                if (thug.currentHealth < hp) hits.Add(hp - thug.currentHealth);
                hp = thug.currentHealth;
                return !thug.IsAlive();
            });

            // Pistol 20 (40 critical); the worker's own damage (5) is not added, as a fist's is.
            Assert.NotEmpty(hits);
            // For example drops of 20, 40 or 60 pass, while 25 (pistol plus the worker's 5) would
            // fail.
            Assert.All(hits, h => Assert.Equal(0f, h % 20f));
        }

        [Fact]
        public void TakingABuildingUnlocksItsRoomsAndLosingOneLocksThem()
        {
            Play.Scene(Boot.GameScene);
            int hideout = EmployeeManager.Instance.GetEmployeeCapacity();

            // Changes the owner directly, without a fight; the gang house is the only AI building,
            // so all three AI statistics fire together.
            Bld(2).ChangeFraction(1);
            int both = EmployeeManager.Instance.GetEmployeeCapacity();
            Assert.True(both > hideout);
            Assert.Equal(1, Stat("capture_ai_building"));
            Assert.Equal(1, Stat("capture_all_ai_buildings"));
            Assert.Equal(1, Stat("all_ai_died"));

            Bld(0).ChangeFraction(2);
            // Only the gang house's capacity is left, that is both minus the hideout's share.
            Assert.Equal(both - hideout, EmployeeManager.Instance.GetEmployeeCapacity());
            Assert.Equal(1, Stat("lose_bld_hideout_by_FirstGang"));
            // The player still owns the gang house, so "all buildings" is not lost.
            Assert.Equal(0, Stat("lose_all_buildings"));
            Assert.True(Commands.Find("Location/BuildingView(Clone)[0]/attackButton").activeSelf);
        }

        [Fact]
        public void AIGangEarnsByDifficultyEachHourAndPaysWagesDaily()
        {
            Play.Scene(Boot.GameScene);
            LocationAISettings gang = Location.Instance.currentLocationSettings.locationAISettings[0];

            // A game day is 120 s, so an hour is 5 s; 5.1 s is just past the first hourly tick.
            Play.Run("seconds 5.1");
            // One game hour: (the gang house's AIDailyIncome 100 + easy income 50) / 24.
            Assert.Equal(6.25f, gang.wallet);

            // Waiting to 23.5 hours takes about 117 s, hence the 120 s budget.
            Until(() => TimeManager.getTimeSinceBeginningInDays() > 23.5 / 24, 120);
            // Resetting the wallet isolates the changes made at the day's end.
            gang.wallet = 0;
            // Staff is counted before the wage tick, because wages are paid per gangster present;
            // with one gangster the wallet ends at 6.25 - 20 = -13.75.
            int staff = Staff(Bld(2), 2);
            Until(() => TimeManager.getTimeSinceBeginningInDays() > 24.02 / 24);
            // Hour 24: one more hour's income, and each gangster's salary of 20.
            Assert.Equal(6.25f - 20 * staff, gang.wallet);
        }

        [Fact]
        public void AIGangWithMoneyHiresAndTakesTheNeutralBuildingBeforeThePlayers()
        {
            Play.Scene(Boot.GameScene);
            LocationAISettings gang = Location.Instance.currentLocationSettings.locationAISettings[0];
            gang.wallet = 1000;

            // Waits up to 120 s for the gang to take the corner shop.
            Until(() => Bld(1).fraction == 2, 120);

            Assert.Equal(1, Stat("attack_success_2"));
            Assert.Equal(1, Bld(0).fraction);
            // A raid party of AIMaxAttackCount (3) over the AIDefenceCount (1) kept at home: two hired.
            Assert.True(gang.wallet <= 1000 - 2 * 100 + 10);
            Assert.True(Staff(Bld(2), 2) >= 1);
        }

        [Fact]
        public void JunkieDyingOfABadDoseCallsTheCopsAndTheBribeBuysThemOff()
        {
            Play.Scene(Boot.GameScene);
            // Two junkies are needed so that a second police call can be tested.
            Until(() => Bld(0).characterManager.GetCharacters<Junkie>().Count > 1);
            List<Junkie> junkies = Bld(0).characterManager.GetCharacters<Junkie>();
            // Two die of poisoning (a hit with no attacker); the second call comes within the cooldown.
            junkies[0].GetComponent<Fighter>().Hit(new HitInfo(1000));
            junkies[1].GetComponent<Fighter>().Hit(new HitInfo(1000));
            Play.Run("frames 2");
            Assert.Contains("Police are coming Hideout", Play.Run("print Canvas/NotificationPanel"));
            // Exactly one police car comes despite two deaths.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<TruckView>(), t => t.GetTruck().key == "raid_car_0");

            // The timer notification appears when the police arrive.
            Until(() => Commands.Find("Canvas/NotificationPanel/container/TimerNotification(Clone)") != null);
            Assert.Contains("Police at the door Hideout", Play.Run("print Canvas/NotificationPanel"));
            Play.Run("click Canvas/NotificationPanel/container/TimerNotification(Clone)/interactionObject");
            Until(() => Commands.Find("Canvas/EncounterDialogWindow/choicesContent/ChatChoice(Clone)") != null);
            Assert.Contains("100 and we never came here.", Play.Run("print Canvas/EncounterDialogWindow"));
            int money = Wallet.Instance.Money;

            Play.Run("click Canvas/EncounterDialogWindow/choicesContent/ChatChoice(Clone)[0]/button", "seconds 2");
            Assert.Equal(money - 100, Wallet.Instance.Money);
            // The bribe statistic adds the amount paid, here 100.
            Assert.Equal(100, Stat("bribe"));
            Assert.False(Bld(0).fightingManager.IsFighting());
        }

        [Fact]
        public void RaidNodeBribeNeedsTheMoneyAndTheFightBringsTheCopsIn()
        {
            Play.Scene(Boot.GameScene);
            // Sets money to exactly 50 by adding the difference, for example -1950 from 2000.
            Wallet.Instance.TryProcessTransaction(50 - Wallet.Instance.Money);

            // Without the money the dialog offers no bribe: the one choice left is to fight.
            Raid();
            Assert.Null(Commands.Find(Choices + "[1]"));
            Assert.Contains("Fight", Play.Run("print " + Choices));
            Play.Run("click " + Choices + "[0]/button", "seconds 2");
            // Choosing to fight costs nothing.
            Assert.Equal(50, Wallet.Instance.Money);
            Assert.Equal(0, Stat("bribe"));
            Assert.True(Bld(0).fightingManager.IsFighting());
            // The cop_1 and cop_2 characters from Raid enter the hideout as fraction 0.
            Assert.Equal(2, Staff(Bld(0), 0));
            Assert.Equal("BattleTheme", Theme);
        }

        private const string Choices = "Canvas/EncounterDialogWindow/choicesContent/ChatChoice(Clone)";

        /// <summary>The level event "Raid" on the hideout: the car comes, the dialog asks for 300.</summary>
        private static void Raid()
        {
            // The raid is built in code rather than taken from level data, with its bribe set to
            // 300.
            var raid = new EventObjectRaid("bld_hideout") { characters = new[] { "cop_1", "cop_2" }, bribe = 300, dialogId = InspectionManager.DEFAULT_DIALOG_ID };
            // The dialog info is updated after the fields are set, and the text check below
            // expects the 300 given here.
            raid.UpdateDialogInfo();
            raid.OnPreEnter("raid");
            Until(() => Commands.Find(Choices) != null);
            Assert.Contains("300 and we never came here.", Play.Run("print Canvas/EncounterDialogWindow"));
        }
    }
}
