using System.Collections.Generic;
using Torretix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Start.Scenes
{
    /// <summary>
    /// Scene 1, "Main": the main menu. Persistent objects (InputManager with the EventSystem,
    /// StreamingAssetManager, the data loaders), the scene's managers, and the canvas with the
    /// UIManager, MainMenuScreen (Canvas/MainMenuScreen/continueButton, campaignButton,
    /// sandboxButton, optionsButton, exitButton) and the menu windows.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Every root made here must be added to roots before Kit.Finish, which receives the whole
        /// list once at the end.
        /// </summary>
        public static void Build()
        {
            List<GameObject> roots = Persistent.Ensure();

            GameObject managers = Managers("Managers");
            managers.AddComponent<ErrorWatchdog>();
            roots.Add(managers);

            GameObject canvas = Ui.Canvas();
            canvas.AddComponent<UIManager>();

            GameObject menu = Kit.Child(canvas, "MainMenuScreen");
            menu.AddComponent<MainMenuScreen>();

            Kit.Child<TechnicalInfo>(canvas, "TechnicalInfo");

            // The notice's text, localised as the other texts are.
            Kit.Child<Text>(Ui.Window<Disclaimer>(canvas).gameObject, "noticeText").text = "ui_disclaimer".Localize();

            LevelSelectionWindow levels = Ui.Window<LevelSelectionWindow>(canvas);
            Kit.Wire(levels, "itemPrefab", Prefabs.LevelSelectionItem());
            Ui.Button(levels.gameObject, "startButton", levels.OnStartClicked);
            CloseButton(levels);

            SandboxWindow(canvas);
            OptionsWindow(canvas);
            Ui.Window<ModalWindow>(canvas);

            roots.Add(canvas);

            GameObject utilities = Kit.Root("GameUtilities");
            utilities.AddComponent<GameUtilities>();
            roots.Add(utilities);

            Kit.Finish(roots);
        }

        /// <summary>
        /// The managers each scene has (not kept across scenes): FocusManager, MusicController,
        /// SceneFadeInOut, StoryGenerator, CursorManager.
        /// </summary>
        public static GameObject Managers(string name)
        {
            GameObject managers = Kit.Root(name);
            managers.AddComponent<FocusManager>();
            managers.AddComponent<MusicController>();
            managers.AddComponent<SceneFadeInOut>();
            StoryGenerator story = managers.AddComponent<StoryGenerator>();
            Kit.Wire(story, "maleNames", Names.Male());
            Kit.Wire(story, "femaleNames", Names.Female());
            Kit.Wire(story, "biographies", Names.Biographies());
            Persistent.Cursor(managers);
            return managers;
        }

        /// <summary>The window's close button, as the editor wired it: closes the active window.</summary>
        public static Button CloseButton(Component window, string field = "closeButton")
        {
            // UIManager.Instance is read when the button is clicked, not while building, so this
            // handler does not depend on the canvas's UIManager having been made first.
            UnityEngine.Events.UnityAction close = () => UIManager.Instance.CloseActiveWindow(true);
            // The window's field may be declared as a Button, as a GameObject or not at all, and
            // each case is wired differently. An absent or other-typed field still gets a button
            // under the window; it is only left unwired.
            System.Type type = FieldType(window, field);
            if (type == typeof(Button)) return Ui.Button(window, field, close);
            Button b = Ui.Button(window.gameObject, field, close);
            if (type == typeof(GameObject)) Kit.Wire(window, field, b.gameObject);
            return b;
        }

        /// <summary>
        /// Walks up the base types because a lookup with DeclaredOnly, like any lookup of private
        /// fields, does not see fields declared on a base class. The most derived declaration wins,
        /// and null means no type in the chain declares the field.
        /// </summary>
        private static System.Type FieldType(Component c, string field)
        {
            for (System.Type t = c.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return f.FieldType;
            }
            return null;
        }

        private static void SandboxWindow(GameObject canvas)
        {
            SandboxSettingsWindow w = Ui.Window<SandboxSettingsWindow>(canvas);
            // The AI handlers take no argument, so the slider value is dropped. With whole numbers
            // on, sliderAI has four positions (0 to 3) and the complexity slider three (0 to 2).
            Slider ai = Slider(w, "sliderAI", 0, 3);
            ai.onValueChanged.AddListener(v => w.OnAISliderValueChange());
            Slider complexity = Slider(w, "aiComplexitySlider", 0, 2);
            complexity.onValueChanged.AddListener(v => w.OnAIComplexitySliderValueChange());
            Slider(w, "sliderSmall", 0, 10).onValueChanged.AddListener(w.OnSmallSliderValueChange);
            Slider(w, "sliderMedium", 0, 10).onValueChanged.AddListener(w.OnMidSliderValueChange);
            Slider(w, "sliderLarge", 0, 10).onValueChanged.AddListener(w.OnLargeSliderValueChange);
            // A whole-number 0..1 slider works as a switch: it only takes 0 or 1, and v > 0.5f
            // turns that into false or true.
            Slider(w, "randEvents", 0, 1).onValueChanged.AddListener(v => w.SetRandomEvents(v > 0.5f));
            Ui.Button(w.gameObject, "nextBuildingButton", w.OnSelectNextBuilding);
            Ui.Button(w.gameObject, "previousBuildingButton", w.OnSelectPreviousBuilding);
            Ui.Button(w.gameObject, "startButton", w.OnStartClicked);
            CloseButton(w);
        }

        private static Slider Slider(Component owner, string field, float min, float max)
        {
            Slider s = Kit.Child<Slider>(owner.gameObject, field);
            s.minValue = min;
            s.maxValue = max;
            // Whole numbers are on for every slider; the volume sliders switch them off again
            // after this call so they can take fractional values.
            s.wholeNumbers = true;
            Kit.Wire(owner, field, s);
            return s;
        }

        private static void OptionsWindow(GameObject canvas)
        {
            MenuOptionsWindow w = Ui.Window<MenuOptionsWindow>(canvas);
            Ui.Button(w, "plusResolution", w.NextAllowedResolution);
            Ui.Button(w, "minusResolution", w.PreviousAllowedResolution);
            Ui.Button(w, "nextLanguage", w.NextLanguage);
            Ui.Button(w, "prevLanguage", w.PreviousLanguage);
            Slider(w, "fullscreenSlider", 0, 1).onValueChanged.AddListener(v => w.EnableFullscreen(v > 0.5f));
            Slider(w, "x2scaleSlider", 0, 1).onValueChanged.AddListener(v => w.SetX2Scale(v > 0.5f));
            Slider(w, "vsyncSlider", 0, 1).onValueChanged.AddListener(v => w.SetVsync(v > 0.5f));
            Slider sounds = Slider(w, "soundsVolume", 0, 1);
            sounds.wholeNumbers = false;
            // Full volume, as the scene holds them (a first Apply with no saved volumes keeps it).
            sounds.value = 1;
            // The listener is added after the value is set, so setting the start value fires no
            // UpdateSoundsVolume call during the build.
            sounds.onValueChanged.AddListener(v => w.UpdateSoundsVolume());
            Slider music = Slider(w, "musicVolume", 0, 1);
            music.wholeNumbers = false;
            music.value = 1;
            music.onValueChanged.AddListener(v => w.UpdateMusicVolume());
            Ui.Button(w.gameObject, "applyButton", w.ApplyChanges);
            // Unlike the other windows, this close button calls the window's own Close rather than
            // the shared CloseButton handler.
            Ui.Button(w, "closeButton", w.Close);
        }
    }
}
