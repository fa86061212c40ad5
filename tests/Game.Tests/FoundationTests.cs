/*
 * Checks three rules of shared base code in the booted main scene: a second singleton component
 * leaves the first Instance in place, toggling a window twice closes and deactivates it, and a
 * database lookup of an unknown key gives null and no match. Each test starts from Play.Scene's
 * fresh boot, and the FailsOnThrow base fails a test in which any frame threw.
 */
using Start;
using Torretix.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules of the game's own base classes that every job rests on.</summary>
    public class FoundationTests : FailsOnThrow
    {
        [Fact]
        public void SecondSingletonDoesNotReplaceTheFirst()
        {
            Play.Scene(Boot.MainScene);
            MusicController first = MusicController.Instance;
            Assert.NotNull(first);

            new GameObject("another").AddComponent<MusicController>();

            Assert.Same(first, MusicController.Instance);
        }

        [Fact]
        public void WindowToggledTwiceIsClosedAgain()
        {
            Play.Scene(Boot.MainScene);
            Play.Run("key Submit");
            UIManager ui = UIManager.Instance;

            LevelSelectionWindow window = ui.ToggleWindow<LevelSelectionWindow>();
            // A frame is run before each check, so the open state is read after the toggle has had
            // a frame to apply.
            Play.Run("frames 1");
            Assert.True(ui.IsWindowOpen(window));

            ui.ToggleWindow<LevelSelectionWindow>();
            Play.Run("frames 1");
            Assert.False(ui.IsWindowOpen(window));
            Assert.False(window.gameObject.activeSelf);
        }

        [Fact]
        public void DatabaseLookupOfMissingKeyGivesNull()
        {
            Play.Scene(Boot.MainScene);

            Assert.Null(Database<RoomData>.GetInstance().GetItem("no_such_room"));
            Assert.False(Database<RoomData>.GetInstance().HasItem("no_such_room"));
        }
    }
}
