/*
 * Adds choice buttons to the dialog window, one per story choice in choicesContent, and each
 * button's click picks its choice and redraws the view.
 */
using Ink.Runtime;
using UnityEngine;
using UnityEngine.UI;

public class ChoiceDialogWindow : BaseDialogWindow
{
    [SerializeField]
    protected Transform choicesContent;
    [SerializeField]
    protected ChatMessage choicePrefab;

    protected virtual void OnClickChoiceButton(Choice choice)
    {
        // The choice is picked before RefreshView clears and rebuilds the buttons.
        story.ChooseChoiceIndex(choice.index);
        RefreshView();
    }

    protected ChatMessage CreateChoice(Choice choice)
    {
        ChatMessage choiceButton = CreateMessage(choice.text, choicePrefab, choicesContent);

        // Button clicked lambda to store choice reference
        choiceButton.button.onClick.AddListener(() => OnClickChoiceButton(choice));

        return choiceButton;
    }
}
