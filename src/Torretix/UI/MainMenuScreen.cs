using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Torretix.UI
{
    /// <summary>
    /// The main menu's buttons: continue the saved game, campaign, sandbox, options and exit. It
    /// holds the focus while no window is open, and shows the notice window when the menu starts.
    /// </summary>
    public class MainMenuScreen : SingletonMonoBehaviour<MainMenuScreen>, IFocusable
    {
        /// <summary>
        /// Build index of the level scene.
        /// </summary>
        private const int levelSceneIndex = 2;

        [SerializeField] private Button continueButton;
        [SerializeField] private Button campaignButton;
        [SerializeField] private Button sandboxButton;
        [SerializeField] private Button optionsButton;
        [SerializeField] private Button exitButton;

        /// <summary>
        /// Starts the location fresh in the level scene; Location reads "location" and, with
        /// FromSave false, ignores the saved game. The scene changes at the end of the frame.
        /// </summary>
        public static void LoadLevel(string key)
        {
            StreamedSaves.Set("location", key);
            StreamedSaves.Set("FromSave", false);
            // A level started after a progress reset makes its own saves, which Continue may offer
            // again.
            StreamedSaves.Set("newGameStarted", false);
            StreamedSaves.Set("LevelStarted", true);
            StreamedSaves.Save();
            LoadLevelScene();
        }

        /// <summary>
        /// A game saved by this version of the game, not dropped by the pause menu's progress
        /// reset, and of a level that is not won yet.
        /// </summary>
        public static bool HasSavedGame()
        {
            return StreamedSaves.HasKey("LocationSettings") &&
                StreamedSaves.Get<string>(SaveKey.SavedVersion) == ProjectInfo.Version &&
                !StreamedSaves.Get<bool>("newGameStarted") &&
                StreamedSaves.Get<bool>("LevelStarted");
        }

        private static void LoadLevelScene()
        {
            if (SceneFadeInOut.Instance != null)
            {
                SceneFadeInOut.Instance.StartSceneEnding();
            }
            SceneManager.LoadScene(levelSceneIndex);
        }

        protected override void Awake()
        {
            base.Awake();
            continueButton.onClick.AddListener(OnContinueClicked);
            campaignButton.onClick.AddListener(OnCampaignClicked);
            sandboxButton.onClick.AddListener(OnSandboxClicked);
            optionsButton.onClick.AddListener(OnOptionsClicked);
            exitButton.onClick.AddListener(OnExitClicked);
        }

        private void Start()
        {
            continueButton.gameObject.SetActive(HasSavedGame());

            if (FocusManager.DoesInstanceExist())
            {
                FocusManager.Instance.SetFocus(this);
            }

            // The notice shows each time the menu starts; closing it gives the focus back here.
            Disclaimer disclaimer = UIManager.Instance.GetWindow<Disclaimer>();
            if (disclaimer != null)
            {
                UIManager.Instance.OpenWindow(disclaimer);
            }
        }

        /// <summary>
        /// Rebuilds the level scene from the saved game.
        /// </summary>
        public void OnContinueClicked()
        {
            PlayClickSound();
            if (!HasSavedGame())
            {
                return;
            }
            StreamedSaves.Set("FromSave", true);
            StreamedSaves.Save();
            LoadLevelScene();
        }

        public void OnCampaignClicked()
        {
            PlayClickSound();
            UIManager.Instance.OpenWindow(UIManager.Instance.GetWindow<LevelSelectionWindow>());
        }

        public void OnSandboxClicked()
        {
            PlayClickSound();
            UIManager.Instance.OpenWindow(UIManager.Instance.GetWindow<SandboxSettingsWindow>());
        }

        public void OnOptionsClicked()
        {
            PlayClickSound();
            UIManager.Instance.GetWindow<MenuOptionsWindow>().Show();
        }

        public void OnExitClicked()
        {
            PlayClickSound();
            Debug.Log("[MainMenuScreen] Exit");
            Application.Quit();
        }

        /// <summary>
        /// The first button that can be pressed takes the selection, so a gamepad starts on the
        /// menu.
        /// </summary>
        public void OnFocusBecome()
        {
            if (EventSystem.current == null)
            {
                return;
            }

            foreach (Button button in new[] { continueButton, campaignButton, sandboxButton, optionsButton, exitButton })
            {
                if (button.gameObject.activeInHierarchy && button.IsInteractable())
                {
                    EventSystem.current.SetSelectedGameObject(button.gameObject);
                    return;
                }
            }
        }

        public void OnFocusLost()
        {
        }

        private void PlayClickSound()
        {
            if (MusicController.DoesInstanceExist())
            {
                MusicController.Instance.PlayOnButtonClickSound();
            }
        }
    }
}
