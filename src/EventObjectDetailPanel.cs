/*
 * Base editor panel for an event object. It binds the delay and description fields, and on apply
 * writes them back and asks the event chain setup window to refresh. Subclasses extend Setup and
 * OnApply and return the event type they edit.
 */
using System;
using Torretix.UI;
using UnityEngine;

public class EventObjectDetailPanel: MonoBehaviour, IContextual
{
    [SerializeField]
    protected UIEditableField wait;
    [SerializeField]
    protected UIEditableField desc;

    protected EventObject currentObject;

    /// <summary>
    /// Set by subclasses around Setup; their OnApply returns early while it is true.
    /// </summary>
    protected bool isSetting;

    public virtual Type GetAssociatedType()
    {
        return typeof(EventObject);
    }

    public virtual void Setup(EventObject eventObject)
    {
        currentObject = eventObject;
        wait.Setup("delay (sec)", currentObject.wait.ToString(), OnApply);
        // When the description is empty the key is shown, and the next apply stores that key text
        // as the description.
        desc.Setup("obj uid",
            string.IsNullOrEmpty(currentObject.description) ? currentObject.key : currentObject.description, OnApply);
    }

    public virtual void OnApply()
    {
        // Empty or non-numeric delay text sets the delay to 0.
        this.currentObject.wait = float.TryParse(this.wait.GetValue(), out var parsedWait) ? parsedWait : 0f;
        this.currentObject.description = desc.GetValue();
        UIManager.Instance.GetWindow<WorldEditorEventChainSetupWindow>().UpdateState();
    }
}
