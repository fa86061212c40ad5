/*
 * Displays one interactive notification in a UI list and passes its action to gamepad input. Setup
 * reads the model, fills in the icon, text and style colours, and builds an ActionSetup that calls
 * OnInteraction. Selecting the item registers that action with GamepadControls, and deselecting or
 * disabling it removes the action. OnInteraction plays a sound and uses a coroutine to defer the
 * model's Interaction to the end of the frame, with a flag that drops repeat calls until it
 * finishes. While the component is enabled, language changes rebuild the text and the action
 * description.
 */
using Torretix.Input;
using Torretix.UI;

using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class BasicNotification : MonoBehaviour, IUIContainerItem, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    protected Image notificationImage;
    [SerializeField]
    protected Image notificationImageBack;
    [SerializeField]
    protected Image notificationBack;
    [SerializeField]
    protected Text notificationDescription;
    [SerializeField]
    protected GameObject selection;
    [SerializeField]
    protected Button interactionObject;

    protected InteractiveNotificationModel notificationModel;
    protected ActionSetup actionSetup;

    /// <summary>
    /// Set by OnInteraction and cleared at the end of DealayedCall, so presses during the wait are
    /// ignored.
    /// </summary>
    private bool inInteraction;

    public virtual void Setup(object obj, IUIContainer container)
    {
        // The "as" cast gives null for any other type, and the lines below dereference it, so obj
        // must be an InteractiveNotificationModel.
        notificationModel = obj as InteractiveNotificationModel;

        notificationImage.sprite = SpriteBase.GetSprite(notificationModel.IconName);
        // Built as the optional additional text, then the main text and a space, then the optional
        // district name; an empty id adds nothing.
        notificationDescription.text = (string.IsNullOrEmpty(notificationModel.AdditionalText) ? string.Empty : notificationModel.AdditionalText.Localize()) +
                                       notificationModel.TextId.Localize() + " " + 
                                       (string.IsNullOrEmpty(notificationModel.TargetDistrictNameId) ? string.Empty : notificationModel.TargetDistrictNameId.Localize());
        notificationImage.SetNativeSize();

        NotificationStyleDesc desc = NotificationManager.GetNotificationStyle(notificationModel.Style);

        notificationBack.color = desc.back;
        notificationImageBack.color = desc.imgBack;

        // Rebuilt on every Setup; OnSelect and OnDeselect add and remove this exact instance, so
        // Setup must run before the item can be selected.
        actionSetup = new ActionSetup();
        actionSetup.name = GamepadControls.ActionConstants.ACTION_CODE_INTERACTION;
        actionSetup.action = OnInteraction;
        actionSetup.availability = ActionAvailability.AVAILABLE;
        actionSetup.description = notificationModel.InteractionTextId.Localize();
    }

    public void SetupNatigation(bool state)
    {
        // Automatic lets UI navigation reach the button; None takes it out of navigation.
        interactionObject.navigation = new Navigation { mode = state ? Navigation.Mode.Automatic : Navigation.Mode.None };
    }    

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public virtual void OnInteraction()
    {
        if (inInteraction)
        {
            return;
        }

        inInteraction = true;

        AudioController.Play("Selection");
        StartCoroutine(DealayedCall());
    }

    protected virtual IEnumerator DealayedCall()
    {
        // Waits until the end of the current frame before acting on the model.
        yield return new WaitForEndOfFrame();

        if (notificationModel != null)
        {
            notificationModel.Interaction();
        }

        inInteraction = false;
    }

    public virtual void UpdateState()
    {

    }

    public void OnSelect()
    {
        AudioController.Play("Selection");
        SingletonMonoBehaviour<GamepadControls>.Instance.AddAction(actionSetup);
        if (NotificationPanel.DoesInstanceExist())
        {
            NotificationPanel.Instance.UpdateCurrSelectedElementIndex(this);
        }
    }

    public void OnDeselect()
    {
        selection.SetActive(false);
        SingletonMonoBehaviour<GamepadControls>.Instance.RemoveAction(actionSetup);
    }

    private void OnEnable()
    {
        LocalizationManager.Instance.OnLanguageChanged += Localize;
    }

    private void OnDisable()
    {
        LocalizationManager.Instance.OnLanguageChanged -= Localize;

        // Disabling also runs OnDeselect, so the gamepad action does not stay registered for an
        // inactive item.
        OnDeselect();
    }

    private void Localize(string lang)
    {
        // Unity's overloaded equality makes this == null true for a destroyed component; the
        // actionSetup check also stops the handler when Setup has not run yet.
        if (this == null || notificationDescription == null || actionSetup == null)
        {
            return;
        }

        notificationDescription.text = (string.IsNullOrEmpty(notificationModel.AdditionalText) ? string.Empty : notificationModel.AdditionalText.Localize()) +
                                       notificationModel.TextId.Localize() + " " +
                                       (string.IsNullOrEmpty(notificationModel.TargetDistrictNameId) ? string.Empty : notificationModel.TargetDistrictNameId.Localize());
        actionSetup.description = notificationModel.InteractionTextId.Localize();
    }

    public void OnSelect(BaseEventData eventData)
    {
        // The selection marker is shown only when a gamepad is present, while OnDeselect hides it
        // in every case.
        if (InputManager.IsGamepadPresent)
        {
            selection.SetActive(true);
        }
        
        OnSelect();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnDeselect();
    }
}
