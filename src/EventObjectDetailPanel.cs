using System;
using Torretix.UI;
using UnityEngine;

/// <summary>
/// Base panel for event-chain steps, holding the shared delay and description fields.
/// </summary>
public class EventObjectDetailPanel: MonoBehaviour, IContextual
{
    [SerializeField]
    protected UIEditableField wait;
    [SerializeField]
    protected UIEditableField desc;

    protected EventObject currentObject;

    protected bool isSetting;

    public virtual Type GetAssociatedType()
    {
        return typeof(EventObject);
    }

    public virtual void Setup(EventObject eventObject)
    {
        currentObject = eventObject;
        wait.Setup("delay (sec)", currentObject.wait.ToString(), OnApply);
        // An empty description shows the key, so applying unchanged writes the key into
        // description.
        desc.Setup("obj uid",
            string.IsNullOrEmpty(currentObject.description) ? currentObject.key : currentObject.description, OnApply);
    }

    public virtual void OnApply()
    {
        // float.Parse throws on bad delay text, so nothing else is applied.
        this.currentObject.wait = float.Parse(this.wait.GetValue());
        this.currentObject.description = desc.GetValue();
        // Refreshes the chain window after each change.
        UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().UpdateState();
    }
}
