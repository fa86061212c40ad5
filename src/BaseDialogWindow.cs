/*
 * Plays an Ink story in a dialog window with one portrait on each side. Portrait wraps a name
 * label and an animator whose first child holds a static avatar: for the id "random_employee" with
 * employee data it builds an avatar, and otherwise it swaps in an animator override and sets the
 * talking flag. BaseDialogWindow builds both portraits in InitPortraits, which StartStory runs
 * before RefreshView, so SetPortrait and SetPortraitState only work once a story has started.
 * Subclasses fill RefreshView and use CreateMessage and RemoveChildren to build the chat log.
 */
using Torretix.UI;
using Ink.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Portrait
{
    private Text nameLabel;
    private Animator portraitAnimated;
    private Image animatedImage;
    private GameObject portraitStatic;
    private CharacterAvatar staticAvatar;
    private EmployeeData randomEmployeeData;

    public Portrait(Text nameLabel, Animator portraitAnimated)
    {
        this.nameLabel = nameLabel;
        this.portraitAnimated = portraitAnimated;

        animatedImage = portraitAnimated.GetComponent<Image>();
        // The static avatar container is the animator's first child, so the animator object must
        // have at least one child.
        portraitStatic = portraitAnimated.transform.GetChild(0).gameObject;
    }

    public void SetRandomEmployeeData(EmployeeData data)
    {
        randomEmployeeData = data;
    }

    public void SetPortrait(string id, string state)
    {
        // Each call destroys the avatar built by the previous call, so one portrait keeps at most
        // one built avatar.
        if (staticAvatar != null)
        {
            UnityEngine.Object.Destroy(staticAvatar.gameObject);
        }

        // The random employee branch hides the animated image, shows the static container and
        // builds a 40-unit avatar in it with its own background Image turned off.
        if (id == "random_employee" && randomEmployeeData != null)
        {
            nameLabel.text = randomEmployeeData.Name;
            animatedImage.enabled = false;
            portraitStatic.SetActive(true);
            staticAvatar = UIHelper.SetupCharacterAvatar(randomEmployeeData, portraitStatic.transform, Vector2.zero, 40f);
            staticAvatar.GetComponent<Image>().enabled = false;
        }
        else
        {
            // Without employee data, "random_employee" falls back to the "worker" name and
            // animation.
            if (id == "random_employee") id = "worker";

            nameLabel.text = StoryGenerator.Instance.GetNameByID(id);
            animatedImage.enabled = true;
            portraitStatic.SetActive(false);

            // The override is looked up by id plus "_0", so "worker" asks for "worker_0".
            portraitAnimated.runtimeAnimatorController = SingletonMonoBehaviour<DialogManager>.Instance.GetAnimationOverride(id + "_0");
            // The talking flag is only set once the animator is initialized.
            if (portraitAnimated.isInitialized)
            {
                portraitAnimated.SetBool("talking", state == "talking");
            }
        }
    }

    public void SetPortraitState(string state)
    {
        // Changes only the talking flag and leaves the shown character as it is; any state other
        // than "talking" clears the flag.
        portraitAnimated.SetBool("talking", state == "talking");
    }
}

public class BaseDialogWindow : BlockInteractionWindow
{
    protected Story story;

    protected EmployeeData randomEmployeeData;

    [SerializeField]
    protected Transform dialogContent;
    [SerializeField]
    protected ChatMessage messagePrefabLeft;
    [SerializeField]
    protected ChatMessage messagePrefabRight;

    [SerializeField]
    protected Animator leftPortraitAnimated;
    [SerializeField]
    protected Animator rightPortraitAnimated;
    [SerializeField]
    protected Text leftPortraitNameLabel;
    [SerializeField]
    protected Text rightPortraitNameLabel;

    private Portrait leftPortrait;
    private Portrait rightPortrait;
    private Dictionary<Side, Portrait> portraits;

    protected void InitPortraits()
    {
        leftPortrait = new Portrait(leftPortraitNameLabel, leftPortraitAnimated);
        rightPortrait = new Portrait(rightPortraitNameLabel, rightPortraitAnimated);

        portraits = new Dictionary<Side, Portrait>
        {
            { Side.Left, leftPortrait },
            { Side.Right, rightPortrait }
        };

        // One employee is picked per InitPortraits call and shared by both sides, so
        // "random_employee" shows the same person left and right.
        randomEmployeeData = EmployeeManager.Instance.GetRandomEmployee();
        leftPortrait.SetRandomEmployeeData(randomEmployeeData);
        rightPortrait.SetRandomEmployeeData(randomEmployeeData);
    }

    public override void OnFocusBecome()
    {
        base.OnFocusBecome();
        // Clears the UI selection when the window gains focus.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    public virtual void StartStory(global::Ink.Runtime.Story dialogStory, Hashtable vars = null)
    {
        story = dialogStory;
        InitPortraits();

        RefreshView();
    }

    public virtual void Hide()
    {
        Debug.Log("[End] BaseDialogWindow Hide");

        if (SingletonMonoBehaviour<UIManager>.Instance.IsWindowOpen(this))
        {
            SingletonMonoBehaviour<UIManager>.Instance.CloseActiveWindow(true);
        }
    }

    public virtual void RefreshView()
    {
    }

    protected ChatMessage CreateMessage(string message, ChatMessage messagePrefab, Transform parent, bool? needToAnimate = null)
    {
        ChatMessage chatMessage = Instantiate(messagePrefab);

        // Keeps the text after the first colon, so "player: Hi" gives " Hi" with its leading
        // space; without a colon IndexOf returns -1, the start becomes 0 and the whole message is
        // kept.
        chatMessage.SetMessageText(message.Substring(message.IndexOf(":", StringComparison.Ordinal) + 1), needToAnimate);

        // Passing false keeps the prefab's local layout values under the new parent.
        chatMessage.transform.SetParent(parent, false);

        return chatMessage;
    }

    protected void RemoveChildren(Transform parent)
    {
        int childCount = parent.childCount;
        // Destroy is deferred to the end of the frame, so the children are still present for the
        // rest of this frame.
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    protected void SetPortrait(string id, Side side, string state)
    {
        // Needs InitPortraits to have run; until then the portraits dictionary is null.
        portraits[side].SetPortrait(id, state);
    }

    protected void SetPortraitState(Side side, string state)
    {
        portraits[side].SetPortraitState(state);
    }
}
