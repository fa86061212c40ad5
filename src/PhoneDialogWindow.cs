/*
 * Phone-style dialog. StartStory opens the window first, then runs the base setup and shows the
 * opponent's name. Each RefreshView, reached from Next or a choice click, removes old choices and
 * the typing indicator and appends one story line, on the right for "player". When choices follow
 * it hides the next button, lists them and shows a right-side typing indicator. When the story
 * cannot continue it reports the exit variable, clears both lists and hides the window.
 */
using Torretix.UI;
using Ink.Runtime;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PhoneDialogWindow : ChoiceDialogWindow
{
    [SerializeField]
    private Button testButton;
    [SerializeField]
    protected ScrollRect dialogScrollRect;

    [SerializeField]
    protected GameObject typingAnimationPrefabLeft;
    [SerializeField]
    protected GameObject typingAnimationPrefabRight;
    [SerializeField]
    private Text opponentName;

    protected GameObject typingAnimationInstance;

    public void Next()
    {
        RefreshView();
    }

    public override void StartStory(global::Ink.Runtime.Story dialogStory, Hashtable vars = null)
    {
        SingletonMonoBehaviour<UIManager>.Instance.ToggleWindow<PhoneDialogWindow>();

        base.StartStory(dialogStory, vars);

        opponentName.text = StoryGenerator.Instance.GetNameByID((string)story.variablesState["first_opponent"]);
    }

    public override void RefreshView()
    {
        base.RefreshView();

        testButton.gameObject.SetActive(true);
        RemoveChildren(choicesContent);
        // Removing the old indicator keeps at most one typing indicator in the log.
        if (typingAnimationInstance != null)
        {
            Destroy(typingAnimationInstance);
        }

        if (story.canContinue)
        {
            string message = story.Continue().Trim();
            // Each story line must contain a colon; the text before it picks the message side.
            string name = message.Substring(0, message.IndexOf(":"));

            CreateMessage(message, name == "player" ? messagePrefabRight : messagePrefabLeft, dialogContent);

            StartCoroutine(ScrollScroll());
        }
        else
        {
            SingletonMonoBehaviour<DialogManager>.Instance.OnDialogEnd((string)story.variablesState["exit"]);
            RemoveChildren(dialogContent);
            RemoveChildren(choicesContent);
            Hide();
        }

        // Without choices the next button stays visible so the player can advance.
        if (story.currentChoices.Count <= 0) return;

        testButton.gameObject.SetActive(false);

        foreach (var choice in story.currentChoices)
        {
            CreateChoice(choice);
        }

        CreateTypingAnimation(typingAnimationPrefabRight);
    }

    private void CreateTypingAnimation(GameObject animationPrefab)
    {
        typingAnimationInstance = Instantiate(animationPrefab);
        typingAnimationInstance.transform.SetParent(dialogContent, false);
    }
        
    protected IEnumerator ScrollScroll()
    {
        yield return new WaitForEndOfFrame();
        dialogScrollRect.verticalNormalizedPosition = 0;
    }
}
