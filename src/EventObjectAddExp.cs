/*
 * Event node that gives experience: on entry it picks one random employee whose key equals
 * characterKey, adds expAmount to the named skill, then exits and enters its single exit node
 * under the same chain tag. If no employee matches, no experience is added but the chain still
 * goes on.
 */
using UnityEngine;

[System.Serializable]
public class EventObjectAddExp : EventObject
{
    public string characterKey;
    public string skill;
    public int expAmount;
    public EventObjectAddExp()
    {
        key = "AddExp";
        exitNamesArray = new[] { "OnExit" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        var list = EmployeeManager.Instance.GetEmployees(e => e.key == characterKey);
        if (list.Count > 0)
        {
            HelperClass.Random(list).AddExp(skill, expAmount);
        }

        OnExit();
    }

    public override void OnExit()
    {
        base.OnExit();
        Debug.Log("Exp Added");
        // The constructor leaves this slot null, so exitNodes[0] must be set before the node runs.
        exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectAddExp();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override EventObject Clone()
    {
        // The base Clone has already cloned the exit nodes; only this type's fields are copied
        // here.
        EventObjectAddExp clone = base.Clone() as EventObjectAddExp;
        clone.characterKey = characterKey;
        clone.skill = skill;
        clone.expAmount = expAmount;
        return clone;
    }
}
