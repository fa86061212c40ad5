/*
 * Event-chain node that runs a dialog and leaves by the exit whose name matches the dialog's
 * ending. OnEnter starts the dialog with OnDialogFinished as the callback. That callback sets
 * exitObject and calls OnExit, which forwards to it unless OnDestroy has set stopExec.
 * UpdateDialogInfo rebuilds the exits from the dialog's endings.
 */
using UnityEngine;

public class EventObjectShowDialog : EventObject
{
    public string dialogId;

    public bool stopExec;

    public EventObjectShowDialog()
    {
        key = "Dialog";
        exitNamesArray = new string[0];
        // Five exit slots exist before any names do; UpdateDialogInfo resizes them to the number
        // of endings.
        exitNodes = new EventObject[5];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        SingletonMonoBehaviour<DialogManager>.Instance.StartDialog(dialogId, OnDialogFinished);
    }

    public override void OnExit()
    {
        base.OnExit();
        if(!stopExec)
        {
        exitObject.OnPreEnter(eventChainKeyTag);
        }
    }
    public override EventObject GetNewInstance()
    {
        return new EventObjectShowDialog();
    }

    EventObject exitObject;
    private void OnDialogFinished(string ending)
    {
        // An ending that matches no exit name leaves the node without calling OnExit.
        for (int i = 0; i < exitNames.Length; ++i)
        {
            if (exitNames[i] == ending)
            {
                exitObject = exitNodes[i];
                OnExit();
                return;
            }
        }
    }

    public void UpdateDialogInfo()
    {
        // Links are kept by index and extra slots get a new stub, so going from 2 endings to 4
        // keeps links 0 and 1 and puts stubs in 2 and 3.
        exitNamesArray = SingletonMonoBehaviour<DialogManager>.Instance.GetDialogEndings(dialogId);
        EventObject[] tempNodes = new EventObject[exitNamesArray.Length];
        for(int i = 0; i < exitNamesArray.Length; ++i)
            if(i < exitNodes.Length)
            {
                tempNodes[i] = exitNodes[i];
            }
            else
                tempNodes[i] = Database<EventObject>.GetInstance().GetItem("Stub").GetNewInstance();
        exitNodes = tempNodes;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
		stopExec = true;
    }

    public override EventObject Clone()
    {
        EventObjectShowDialog clone = base.Clone() as EventObjectShowDialog;
        clone.dialogId = dialogId;
        clone.stopExec = stopExec;
        return clone;
    }
}
