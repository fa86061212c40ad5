/*
 * Runs an encounter dialog. StartStory copies matching caller variables and game state into the
 * Ink story, puts the opponent portrait on the left and the player on the right, opens the window
 * and draws the first line. Each RefreshView shows one story line, with the speaker taken from the
 * text before its colon, and keeps calling itself every 0.2 real seconds until choices appear or
 * the story ends. Gamepad events toggle the control hint and which choice button is selected.
 */
using Torretix.UI;
using Ink.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EncounterDialogWindow : ChoiceDialogWindow
{
    [SerializeField]
    private Text heroName;
    [SerializeField]
    private Text opponentName;
    [SerializeField]
    private GameObject gamepadControls;
    [SerializeField]
    private Image choiceButtonIcon;
    [SerializeField]
    protected ScrollRect dialogScrollRect;

    private int bribeAmount;
    private ChatMessage lastChoice;
    private CharacterAvatar ava;

    protected override void OnEnable()
    {
        base.OnEnable();
        InputManager.GamepadControlEnabled += UpdateButtonIconState;
        InputManager.GamepadControlDisabled += UpdateButtonIconState;
        UpdateButtonIconState();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // When InputManager no longer exists, as during shutdown, the handlers are left in place.
        if (!SingletonMonoBehaviour<InputManager>.DoesInstanceExist()) return;
        InputManager.GamepadControlEnabled -= UpdateButtonIconState;
        InputManager.GamepadControlDisabled -= UpdateButtonIconState;
    }

    protected virtual void UpdateButtonIconState()
    {
        if (InputManager.IsGamepadPresent)
        {
            gamepadControls.SetActive(true);

            List<Image> controlIcons = new List<Image>
            {
                choiceButtonIcon
            };

            GamepadUtilities.UpdateButtons(controlIcons, new List<string> { "Submit" });

            // Selects the most recently created choice button so gamepad navigation has a focus.
            if (lastChoice != null)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lastChoice.gameObject);
            }
        }
        else
        {
            gamepadControls.SetActive(false);
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public override void StartStory(global::Ink.Runtime.Story dialogStory, Hashtable vars = null)
    {
        story = dialogStory;

        if (vars != null)
        {
            // Only keys the story already declares are copied, and others are ignored; each key
            // must be a string or the cast throws.
            foreach (DictionaryEntry entry in vars)
            {
                if (story.variablesState.Contains((string)entry.Key))
                {
                    story.variablesState[(string)entry.Key] = entry.Value;
                }
            }
        }

        InitPortraits();

        heroName.text = StoryGenerator.Instance.GetNameByID("scientist");

        // "first_opponent" must hold a string id, which sets both the opponent label and the left
        // portrait.
        string name = story.variablesState["first_opponent"] as string;
        opponentName.text = StoryGenerator.Instance.GetNameByID(name);

        SetPortrait(name, Side.Left, "idle");
        SetPortrait("player", Side.Right, "idle");

        story.variablesState["money"] = Wallet.Instance.Money;
        SetCommonVariables();

        SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<EncounterDialogWindow>();

        RefreshView();
    }

    private void SetCommonVariables()
    {
        // Without a Location instance none of the counts are written and the story keeps its own
        // defaults.
        if (Location.Instance == null) return;

        if (story.variablesState.Contains("neutral_count"))
        {
            story.variablesState["neutral_count"] = Location.Instance.layout.GetBuildingsCount(BuildingControl.ControllerType.EMPTY);
        }
        if (story.variablesState.Contains("ai_1_count"))
        {
            story.variablesState["ai_1_count"] = Location.Instance.layout.GetBuildingsCount(BuildingControl.ControllerType.ENEMY);
        }
        if (story.variablesState.Contains("ai_2_count"))
        {
            story.variablesState["ai_2_count"] = Location.Instance.layout.GetBuildingsCount(BuildingControl.ControllerType.ENEMY2);
        }
        if (story.variablesState.Contains("ai_3_count"))
        {
            story.variablesState["ai_3_count"] = Location.Instance.layout.GetBuildingsCount(BuildingControl.ControllerType.ENEMY3);
        }

        // Builds one key per StoragableType value, "product_amount_" plus the value's name, and
        // writes the tracked count only when the story declares that key.
        foreach (var product in System.Enum.GetValues(typeof(StoragableType)))
        {
            var key = "product_amount_" + product;
            if (story.variablesState.Contains(key))
                story.variablesState[key] = StatisticsTracker.GetEventOccurancies(key);
        }
    }

    public override void RefreshView()
    {
        base.RefreshView();
        // Old choice buttons are cleared on every call before anything new is drawn.
        RemoveChildren(choicesContent);

        if (story.canContinue)
        {
            string message = story.Continue().Trim();
            // Each story line must contain a colon; the text before the first one is the speaker
            // id.
            string name = message.Substring(0, message.IndexOf(":"));

            CreateMessage(message, name == "player" ? messagePrefabRight : messagePrefabLeft, dialogContent, false);

            // A "player" line talks on the right and sets the left side idle; any other speaker
            // replaces the left portrait and sets the right side idle.
            SetPortrait(name, name == "player" ? Side.Right : Side.Left, "talking");
            SetPortraitState(name != "player" ? Side.Right : Side.Left, "idle");

            StartCoroutine(ScrollScroll());

            // With no choices after this line, the next line is drawn after 0.2 s, so lines
            // advance on their own.
            if (story.currentChoices.Count <= 0)
            {
                StartCoroutine(RefreshLoop());
            }
        }
        else
        {
            // The story is over: DialogManager gets the "exit" variable and both lists are
            // emptied, but this method does not close the window.
            SingletonMonoBehaviour<DialogManager>.Instance.OnDialogEnd((string)story.variablesState["exit"]);
            RemoveChildren(dialogContent);
            RemoveChildren(choicesContent);
        }

        // Once choices are shown no refresh is scheduled, and the next line waits for a click to
        // reach OnClickChoiceButton.
        if (story.currentChoices.Count > 0)
        {
            foreach (Choice choice in story.currentChoices)
            {
                lastChoice = CreateChoice(choice);

                // Each new button is selected in turn, so the last choice ends up selected.
                if (InputManager.IsGamepadPresent)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lastChoice.gameObject);
                }
            }
        }
    }
        
    protected IEnumerator ScrollScroll()
    {
        // Waits for the end of the frame so the new message is laid out before the scroll moves; 0
        // is the bottom.
        yield return new WaitForEndOfFrame();
        dialogScrollRect.verticalNormalizedPosition = 0;
    }

    IEnumerator RefreshLoop()
    {
        // Real time is used, so the 0.2 s delay ignores the time scale.
        yield return new WaitForSecondsRealtime(0.2f);
        RefreshView();
    }
}
