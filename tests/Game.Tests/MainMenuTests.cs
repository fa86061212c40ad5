/*
 * Drives the main menu through Play's typed commands and asserts on scene names, UI text, saves
 * and game singletons: campaign level choice and start, continue from a save, sandbox setup,
 * options kept across a restart, resolution steps, the login form, the start notice, the error
 * dialog and quitting. Most tests begin from Menu, which boots the main scene and dismisses the
 * notice with Submit. The class does not derive from FailsOnThrow, so the deliberate click-handler
 * exception raised by Fail does not by itself fail a test; the error dialog it brings up is what
 * gets checked.
 */
using System;
using System.IO;
using System.Linq;
using Start;
using Torretix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's jobs (campaign, continue, sandbox, options) and the shell around it.</summary>
    public class MainMenuTests
    {
        /// <summary>
        /// A trailing [n] picks the n-th row clone counting from zero, so [0] is level_1 and [1] is
        /// level_2.
        /// </summary>
        private const string Levels = "Canvas/LevelSelectionWindow/container/LevelSelectionItem(Clone)";
        /// <summary>
        /// The trailing slash lets a child name be appended straight onto the prefix.
        /// </summary>
        private const string Sandbox = "Canvas/SandboxSettingsWindow/";

        /// <summary>The main menu with its notice closed, a second after the boot.</summary>
        private static void Menu()
        {
            Play.Scene(Boot.MainScene);
            Play.Run("seconds 1", "key Submit");
        }

        /// <summary>
        /// Reads "Main" while the menu is up and "Game" once a level has loaded.
        /// </summary>
        private static string Scene()
        {
            return SceneManager.GetActiveScene().name;
        }

        [Fact]
        public void ClickedLevelIsMarkedAndStartLoadsIt()
        {
            Menu();
            // Clicking the second row selects it and shows its description, while the scene stays
            // on the menu.
            Play.Run("click Canvas/MainMenuScreen/campaignButton", "click " + Levels + "[1]");
            Assert.Equal("Two gangs share the street. Take their turf.", Play.Text("Canvas/LevelSelectionWindow/descriptionLabel"));
            Assert.Equal("Main", Scene());

            // Start loads the game scene within a second, and the location key shows the selected
            // row, level_2, was the one loaded.
            Play.Run("click Canvas/LevelSelectionWindow/startButton", "seconds 1");

            Assert.Equal("Game", Scene());
            Assert.Equal("level_2", Location.Instance.currentLocationSettings.key);
        }

        [Fact]
        public void StartWithNoLevelChosenStartsTheFirstAndCompletedLevelsAreTicked()
        {
            Menu();
            // The save is set before the campaign window opens, so its rows show level_1 as
            // completed and level_2 not.
            StreamedSaves.Set("level_1", true);
            Play.Run("click Canvas/MainMenuScreen/campaignButton");
            Assert.True(Commands.Find(Levels + "[0]/completeSign").activeSelf);
            Assert.False(Commands.Find(Levels + "[1]/completeSign").activeSelf);

            // No row was clicked, so Start falls back to the first level, level_1.
            Play.Run("click Canvas/LevelSelectionWindow/startButton", "seconds 1");

            Assert.Equal("level_1", Location.Instance.currentLocationSettings.key);
        }

        [Fact]
        public void OnlyASecondClickWithinHalfASecondStartsTheLevel()
        {
            Menu();
            // Two clicks on the same row a second apart count as two single clicks and leave the
            // menu in place.
            Play.Run("click Canvas/MainMenuScreen/campaignButton", "click " + Levels + "[1]", "seconds 1",
                "click " + Levels + "[1]");
            Assert.Equal("Main", Scene());

            // This click follows the last one with no time between, inside the half-second window,
            // so it starts level_2.
            Play.Run("click " + Levels + "[1]", "seconds 1");

            Assert.Equal("level_2", Location.Instance.currentLocationSettings.key);
        }

        [Fact]
        public void ContinueBringsBackTheSavedLevel()
        {
            Menu();
            // Starts the first level, steps through three plot dialog pages, then lets sixty
            // seconds of play pass before the game state is read.
            Play.Run("click Canvas/MainMenuScreen/campaignButton", "click Canvas/LevelSelectionWindow/startButton", "seconds 2",
                "click Canvas/PlotDialogWindow/nextButton", "click Canvas/PlotDialogWindow/nextButton",
                "click Canvas/PlotDialogWindow/nextButton", "seconds 60");
            // These HUD labels are read before leaving and compared after continuing; index 2 is
            // hoursLabel.
            string[] hud = { "moneyView", "daysLabel", "hoursLabel", "employeeCapacityLabel" };
            string[] before = hud.Select(l => Play.Text("HUD/TopPanel/" + l)).ToArray();
            int buildings = Location.Instance.layout.GetBuildings().Count;
            int staff = EmployeeManager.Instance.GetEmployeeCount();

            // The pause window saves; the menu offers the save.
            Play.Run("click HUD/TopPanel/pauseButton", "click Canvas/PauseWindow/mainMenuButton", "seconds 2",
                "key Submit", "click Canvas/MainMenuScreen/continueButton", "frames 2");

            // After Continue the level counts as loaded from a save; the restart test expects
            // false after a fresh load.
            Assert.True(GameUtilities.FromSave());
            Assert.Equal(before, hud.Select(l => Play.Text("HUD/TopPanel/" + l)).ToArray());
            // The hours label must not read "00", so the comparison above cannot pass merely
            // because both readings show the start of a day.
            Assert.NotEqual("00", before[2]);
            Assert.Equal(buildings, Location.Instance.layout.GetBuildings().Count);
            Assert.Equal(staff, EmployeeManager.Instance.GetEmployeeCount());
        }

        [Fact]
        public void ContinueIsHiddenWithoutASaveOfThisVersionOrAfterAProgressReset()
        {
            Menu();
            // With no save the continue button is hidden, and calling its handler directly still
            // leaves the scene on Main.
            Assert.False(Commands.Find("Canvas/MainMenuScreen/continueButton").activeSelf);
            Play.Run("call Canvas/MainMenuScreen OnContinueClicked", "frames 2");
            Assert.Equal("Main", Scene());

            // With a stored LocationSettings, a different saved version gives false, and this
            // build's version plus LevelStarted gives true.
            StreamedSaves.Set("LocationSettings", new LocationSettings());
            StreamedSaves.Set(SaveKey.SavedVersion, "0.9");
            Assert.False(MainMenuScreen.HasSavedGame());
            StreamedSaves.Set(SaveKey.SavedVersion, ProjectInfo.Version);
            StreamedSaves.Set("LevelStarted", true);
            Assert.True(MainMenuScreen.HasSavedGame());
            // Setting newGameStarted hides the save again even though the version and LevelStarted
            // still match.
            StreamedSaves.Set("newGameStarted", true);
            Assert.False(MainMenuScreen.HasSavedGame());
        }

        [Fact]
        public void SandboxStartMakesAndLoadsTheChosenLocation()
        {
            Menu();
            // Sets two small, one large, one medium and one AI building, AI complexity 2, the next
            // main building, and random events off.
            Play.Run("click Canvas/MainMenuScreen/sandboxButton", "set " + Sandbox + "sliderSmall 2",
                "set " + Sandbox + "sliderLarge 1", "set " + Sandbox + "sliderMedium 1", "set " + Sandbox + "sliderAI 1",
                "set " + Sandbox + "aiComplexitySlider 2", "click " + Sandbox + "nextBuildingButton",
                "set " + Sandbox + "randEvents 0", "click " + Sandbox + "startButton", "seconds 1");

            LocationSettings s = Location.Instance.currentLocationSettings;
            Assert.Equal("sandbox", s.key);
            // Counts buildings by key prefix: 2 small, 1 medium, 1 large, 1 sb_h_2 and 1
            // sb_main_2, so 2+1+1+1+1 = 6 matches the layout's count below.
            Assert.Equal(new[] { 2, 1, 1, 1, 1 }, new[] { "sb_small", "sb_medium", "sb_large", "sb_h_2", "sb_main_2" }
                .Select(p => s.buildings.Count(b => b.StartsWith(p))));
            Assert.Equal(6, Location.Instance.layout.GetBuildings().Count);
            Assert.False(s.randEventsEnabled);
            Assert.Equal(2, s.aiComplexity);
            // Each of the five gaps between the six building positions must lie between 4 and 6
            // units.
            for (int i = 1; i < 6; i++) Assert.InRange(s.buildingsPos[i] - s.buildingsPos[i - 1], 4f, 6f);
            // The chosen settings are also written to sandbox.json under the streaming assets'
            // Data/LocationSettings folder.
            string file = Path.Combine(Application.streamingAssetsPath, "Data", "LocationSettings", "sandbox.json");
            Assert.Contains("sb_main_2", File.ReadAllText(file));
            // Random events off: a game day passes with none.
            Play.Run("seconds 121");
            // No TimerNotification clone may appear in the printout of the notification panel.
            Assert.DoesNotContain("TimerNotification", Play.Run("print Canvas/NotificationPanel/container"));
        }

        [Fact]
        public void SandboxWithRandomEventsShowsOneEachGameDay()
        {
            Menu();
            Play.Run("click Canvas/MainMenuScreen/sandboxButton", "set " + Sandbox + "sliderAI 0",
                "set " + Sandbox + "randEvents 1", "click " + Sandbox + "startButton", "seconds 1");
            // Checked before any day has passed: nothing is shown right after the start.
            Assert.DoesNotContain("TimerNotification", Play.Run("print Canvas/NotificationPanel/container"));
            for (int day = 1; day <= 2; day++)
            {
                // One of the two events each day; its notice stays for half a day.
                string said = Play.Run("seconds 120", "print Canvas/NotificationPanel/container");
                // Exactly one printout line names a notification description, so the previous
                // day's notice has gone by the next day.
                Assert.Single(said.Split('\n'), l => l.Contains("TimerNotification(Clone)/notificationDescription"));
                // The shown text must be one of the two possible events.
                Assert.Matches("An old debt was paid back|A supplier left", said);
            }
        }

        [Fact]
        public void SandboxCountsStayUnderTheCapAndBuildingChoiceWraps()
        {
            Menu();
            // Asking for 3 small gives 3, 0, 1; raising large to 2 then drops small to 2, so the
            // three counts add up to 4 in both readings.
            Play.Run("click Canvas/MainMenuScreen/sandboxButton", "set " + Sandbox + "sliderSmall 3");
            Assert.Equal(new[] { "3", "0", "1" }, new[] { "smallCount", "mediumCount", "largeCount" }.Select(l => Play.Text(Sandbox + l)));
            Play.Run("set " + Sandbox + "sliderLarge 2");
            Assert.Equal(new[] { "2", "0", "2" }, new[] { "smallCount", "mediumCount", "largeCount" }.Select(l => Play.Text(Sandbox + l)));

            // Stepping back shows sb_main_2 and stepping forward from there shows sb_main_1, so
            // the choice wraps.
            Play.Run("click " + Sandbox + "previousBuildingButton");
            Assert.Equal("sb_main_2", Play.Text(Sandbox + "nameLabel"));
            Play.Run("click " + Sandbox + "nextBuildingButton");
            Assert.Equal("sb_main_1", Play.Text(Sandbox + "nameLabel"));
        }

        [Fact]
        public void OptionsAreAppliedAndKeptForTheNextStart()
        {
            Menu();
            // The finally block puts the locale and screen resolution back even when an assertion
            // fails, so later tests start in English at 1920x1080.
            try
            {
                // Next language, music at 0.3, the x2 scale on and one resolution step down, then
                // applied; the campaign window is opened to read a translated level label.
                Play.Run("click Canvas/MainMenuScreen/optionsButton", "click Canvas/MenuOptionsWindow/nextLanguage",
                    "set Canvas/MenuOptionsWindow/musicVolume 0.3", "set Canvas/MenuOptionsWindow/x2scaleSlider 1",
                    "click Canvas/MenuOptionsWindow/minusResolution", "click Canvas/MenuOptionsWindow/applyButton",
                    "click Canvas/MainMenuScreen/campaignButton");
                Assert.Equal("Угол", Play.Text(Levels + "[0]/label"));
                // One step down from 1920x1080 gives a width of 1600.
                Assert.Equal(1600, Screen.width);
                Assert.Equal(0.3f, AudioController.GetCategoryVolume("Music"));
                // The sounds, never moved, stay at full volume.
                Assert.Equal(1f, StreamedSaves.Get<float>("sounds_volume"));

                // A new start reads the options back from the save on disk.
                Boot.Reset();
                // A restart without Play.Scene: the boot is reset and StreamedSaves' cached copy
                // dropped but the save folder kept, so the options must come back from the file on
                // disk.
                Start.Scenes.Kit.SetStatic(typeof(StreamedSaves), "internalSave", null);
                EngineLoop.LoadFirstScene(Boot.MainScene);
                Play.Run("seconds 1", "key Submit", "click Canvas/MainMenuScreen/optionsButton");
                Assert.Equal("Russian", StreamedSaves.Get<string>("Language"));
                Assert.Equal(0.3f, Play.Get<Slider>("Canvas/MenuOptionsWindow/musicVolume").value);
                Assert.Equal(1f, Play.Get<Slider>("Canvas/MenuOptionsWindow/x2scaleSlider").value);
                // The resolution label reads back the step chosen before the restart.
                Assert.Equal("1600x900", Play.Text("Canvas/MenuOptionsWindow/resolutionLabel"));
            }
            finally
            {
                LocalizationManager.Instance.SetLocale("English");
                Screen.SetResolution(1920, 1080, true);
            }
        }

        [Fact]
        public void ResolutionStepsStopAtTheEndsAndSkipTooLowOnes()
        {
            Menu();
            // Plus at 1920x1080 stays put, and since one minus already reaches 1600x900 (as in the
            // options test), the second minus stops at that end.
            string label = "Canvas/MenuOptionsWindow/resolutionLabel";
            Play.Run("click Canvas/MainMenuScreen/optionsButton", "click Canvas/MenuOptionsWindow/plusResolution");
            Assert.Equal("1920x1080", Play.Text(label));
            Play.Run("click Canvas/MenuOptionsWindow/minusResolution", "click Canvas/MenuOptionsWindow/minusResolution");
            Assert.Equal("1600x900", Play.Text(label));
        }

        [Fact]
        public void LoginTabsThroughTheFormRetriesAfterAWrongPasswordAndGoesOn()
        {
            Play.Scene(Boot.LoginScene);
            // Name of the object the event system has selected, read afresh on each call.
            Func<string> selected = () => EventSystem.current.currentSelectedGameObject.name;
            Assert.Equal("mail", selected());
            // Tab cycles mail, pass, startButton and back to mail.
            Play.Run("key Tab");
            Assert.Equal("pass", selected());
            Play.Run("key Tab");
            Assert.Equal("startButton", selected());
            Play.Run("key Tab");
            Assert.Equal("mail", selected());

            // Return submits the form; a wrong password shows the error and keeps the start button
            // usable for a retry.
            Play.Run("set Canvas/Login/mail demo@example.com", "set Canvas/Login/pass wrong", "key Return", "frames 2");
            Assert.Contains("invalid email or password", Play.Text("Canvas/Login/errorMessage"));
            Assert.True(Play.Get<Button>("Canvas/Login/startButton").interactable);

            Play.Run("set Canvas/Login/pass demo", "click Canvas/Login/startButton", "seconds 1");
            Assert.Equal("Main", Scene());
            // After a good login the main scene opens and the mail address is kept in the save.
            Assert.Equal("demo@example.com", StreamedSaves.Get<string>("mail"));
        }

        [Fact]
        public void SubmitClosesTheNoticeAndTheMenuTakesFocusUnderItsVersion()
        {
            Play.Scene(Boot.MainScene);
            // Before any input the notice is shown and the version label reads "v." followed by
            // ProjectInfo.Version.
            Assert.True(Commands.Find("Canvas/Disclaimer").activeSelf);
            Assert.StartsWith("This game is a work of fiction.", Play.Text("Canvas/Disclaimer/noticeText"));
            Assert.Equal("v." + ProjectInfo.Version, Play.Text("Canvas/TechnicalInfo/version"));

            // Submit closes the notice and hands focus to the main menu, which selects its
            // campaign button.
            Play.Run("key Submit");

            Assert.False(Commands.Find("Canvas/Disclaimer").activeSelf);
            Assert.Same(MainMenuScreen.Instance, FocusManager.Instance.CurrentlyFocused);
            Assert.Equal("campaignButton", EventSystem.current.currentSelectedGameObject.name);
        }

        /// <summary>A fault in a button's click handler, reported as one from Update is.</summary>
        private static void Fail()
        {
            // The click raises the listener's exception; the button is then destroyed and one
            // frame run, so the destroy takes effect before later commands look up objects.
            Button bad = new GameObject("bad").AddComponent<Button>();
            bad.onClick.AddListener(() => { throw new InvalidOperationException("test fault"); });
            Play.Run("click bad");
            UnityEngine.Object.Destroy(bad.gameObject);
            Play.Run("frames 1");
        }

        [Fact]
        public void UnhandledErrorOffersRestartAndContinueThatStopsFurtherReports()
        {
            Menu();
            Fail();
            // The modal window shows Error, with Restart on its first button and Continue on its
            // second.
            Assert.Equal(new[] { "Error", "Restart", "Continue" },
                new[] { "caption", "firstButtonLabel", "secondButtonLabel" }.Select(l => Play.Text("Canvas/ModalWindow/" + l)));

            // Continue closes the window, and a second exception after it brings no window back.
            Play.Run("click Canvas/ModalWindow/secondButton");
            Assert.False(Commands.Find("Canvas/ModalWindow").activeSelf);
            Fail();
            Assert.False(Commands.Find("Canvas/ModalWindow").activeSelf);
        }

        [Fact]
        public void RestartAfterAnErrorLoadsTheLevelAfresh()
        {
            Menu();
            Fail();
            // Restart loads the game scene, and FromSave is false, so the level starts fresh.
            Play.Run("click Canvas/ModalWindow/firstButton", "seconds 1");
            Assert.Equal("Game", Scene());
            Assert.False(GameUtilities.FromSave());
        }

        [Fact]
        public void QuitWithFeedbackOpensTheFormAndEndsTheProgram()
        {
            Play.Scene(Boot.GameScene);
            // Console output is captured so the OpenURL request can be asserted; Console.Out is
            // restored in finally even if the commands fail.
            var stdout = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(stdout);
            try
            {
                // Quit is called on the pause window directly and the first modal button confirms.
                Play.Run("click HUD/TopPanel/pauseButton", "call Canvas/PauseWindow Quit", "click Canvas/ModalWindow/firstButton");
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Contains("OpenURL http://steamcommunity.com/app/340150/discussions/", stdout.ToString());
            // The program's end shows as EngineLoop.QuitRequested.
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
