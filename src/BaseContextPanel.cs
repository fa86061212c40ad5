/// <summary>
/// Keeps a table of input actions keyed by action id, seeded in Awake with a help entry that opens
/// a tip window; Show refreshes that entry before activating the panel.
/// </summary>
public class BaseContextPanel : UnityEngine.MonoBehaviour, Torretix.Input.IActionControlled {
    [LocalizeStringAttribute]
    public string tipId;
    [UnityEngine.SerializeField]
    protected UnityEngine.GameObject view;
    protected System.Collections.Generic.Dictionary<int, Torretix.Input.ActionSetup> actions;
    protected Torretix.Input.ActionSetup tipAction = new Torretix.Input.ActionSetup { name = RewiredConsts.Action.Help };
    public virtual Torretix.Input.ActionSetup GetActionSetup(int actionName) {
        return actions.ContainsKey(actionName) ? actions[actionName] : null;
    }
    protected virtual void Awake() {
        actions = new System.Collections.Generic.Dictionary<int, Torretix.Input.ActionSetup>();
        // The dictionary holds this same tipAction object, so the field changes made in
        // UpdateActions are seen through it without re-adding.
        actions.Add(tipAction.name, tipAction);
    }
    public virtual void Show(IContextual contextual) {
        UpdateActions();
        base.gameObject.SetActive(true);
    }
    public virtual void Hide() {
        base.gameObject.SetActive(false);
    }
    public virtual System.Type GetAssociatedType() {
        return null;
    }
    public void ShowTip() {
        // Only the view object's own active state decides whether the tip opens, not the panel's.
        if (view.activeSelf) {
            SingletonMonoBehaviour<Torretix.UI.UIManager>.Instance.GetWindow<TipWindow>().Show(tipId);
        }
    }
    protected virtual void UpdateActions() {
        tipAction.name = RewiredConsts.Action.Help;
        tipAction.action = new System.Action(ShowTip);
        tipAction.availability = Torretix.Input.ActionAvailability.AVAILABLE;
        // Localized again on every Show.
        tipAction.description = LocalizationExtensions.Localize("ui_help");
    }
}
