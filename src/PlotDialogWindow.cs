/*
 * Plays a linear Ink story as a two-sided chat. StartStory sets both portraits, opens the window
 * and starts the base story one frame later. Each RefreshView takes one line, splits it at its
 * first colon into speaker and text, and shows "player" lines in the hero bubble and all others in
 * the opponent bubble. When the story ends, the canvas fades out and Hide passes the story's
 * "exit" variable to DialogManager.
 */
using DG.Tweening;
using Ink.Runtime;
using System;
using System.Collections;
using UnityEngine;
using Torretix.UI;
using UnityEngine.UI;

public class PlotDialogWindow : BaseDialogWindow
{
    [SerializeField]
    private ChatMessage heroMessage;
    [SerializeField]
    private ChatMessage opponentMessage;
    [SerializeField]
    private Text heroName;
    [SerializeField]
    private Text opponentName;
    
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Set when the fade-out starts and cleared at the end of Hide; while it is true, RefreshView
    /// returns at once, so no second fade starts and no further line is read.
    /// </summary>
    private bool isHiding = false;

    private CharacterAvatar ava;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public override void StartStory(Ink.Runtime.Story dialogStory, System.Collections.Hashtable vars = null)
    {
        story = dialogStory;
        Debug.Log("[Dialog::PlotDialogWindow] start story: " + story);

        InitPortraits();
        
        randomEmployeeData = EmployeeManager.Instance.GetRandomEmployee();

        UIManager.Instance.ToggleWindow<PlotDialogWindow>();

        string firstOpponent = story.variablesState["first_opponent"] as string;
        SetPortrait(firstOpponent, Side.Left, "talking");
        SetPortrait("player", Side.Right, "talking");

        // handle the weird camera bug where sometimes when button is pressed the opponment avatar is messed up.
        StartCoroutine(DelayedStartStoryCoroutine(story, vars));
    }

    private IEnumerator DelayedStartStoryCoroutine(Story story, Hashtable vars)
    {
        // wait for portraits to refresh, so there are no blurry gaps when talking begins.
        yield return new WaitForEndOfFrame();

        base.StartStory(story, vars);
    }

    public override void RefreshView()
    {
        if (this.isHiding) return;
        base.RefreshView();

        if (story.canContinue)
        {
            // message format is like: "zumba_instructor: Il est encore tot pour les cours de Zumba!"
            var message = story.Continue().Trim();
            // For "player: Bonjour" the speaker is "player" and the text is " Bonjour", keeping
            // its leading space, since only the whole message was trimmed.
            var messageCharacter = message.Substring(0, message.IndexOf(":", StringComparison.Ordinal)); // zumba_instructor
            var messageText = message.Substring(message.IndexOf(":", StringComparison.Ordinal) + 1); // il est encore tot pour les cours de zumba!

            if(messageCharacter == "player")
            {
                opponentMessage.Hide();
                heroMessage.Show();
                heroMessage.SetMessageText(messageText);
                SetPortrait(messageCharacter, (messageCharacter == "player") ? Side.Right : Side.Left, "talking");
                
                // reset opponent portrait state
                SetPortraitState(Side.Left, "idle");
            }
            else
            {
                StartCoroutine(OpponentSays(messageCharacter, messageText));
            }
        }
        else // if story reached the end fade out the full canvas
        {
            Debug.Log("[Dialog::PlotDialogWindow] fade out: " + canvasGroup.alpha);
            this.isHiding = true;
            // Tweens alpha from its current value to 0 over 0.4 seconds on unscaled time, so it
            // still finishes when timeScale is 0; Hide then runs and sets alpha back to 1.
            DOTween.To(() => canvasGroup.alpha, val => canvasGroup.alpha = val, 0, 0.4f).SetUpdate(true).OnComplete(Hide);
        }
        
        // Checked after Continue, so it reports choices that follow the line just shown.
        if (story.currentChoices.Count > 0)
        {
            Debug.LogError("PlotDialogWindow:RefreshView: choices is not allowed in plot type of dialog.");
        }
    }

    private IEnumerator OpponentSays(string messageCharacter, string message)
    {
        // The portraits swap one frame apart, opponent idle and player talking first, then
        // opponent talking and player idle, and the bubble changes only after the swap.
        SetPortrait(messageCharacter, Side.Left, "idle");
        SetPortraitState(Side.Right, "talking");
        
        yield return new WaitForEndOfFrame();

        SetPortrait(messageCharacter, Side.Left, "talking");
        SetPortraitState(Side.Right, "idle");
        
        heroMessage.Hide();
        opponentMessage.Show();
        opponentMessage.SetMessageText(message);
        yield return null;
    }

    public override void Hide()
    {
        Debug.Log("[Dialog::PlotDialogWindow] hide");
        
        base.Hide();
        heroMessage.Hide();
        opponentMessage.Hide();
        canvasGroup.alpha = 1;

        // The exit value is read before isHiding is cleared, so refreshes stay blocked while
        // OnDialogEnd runs.
        SingletonMonoBehaviour<DialogManager>.Instance.OnDialogEnd((string)story.variablesState["exit"]);
        isHiding = false;
    }
}
