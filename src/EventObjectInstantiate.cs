/*
 * Event-chain node that loads a prefab by name from Resources under the Prefabs folder, creates
 * one instance of it and then passes control to its single exit within the same call.
 */
using UnityEngine;

public class EventObjectInstantiate : EventObject
{
    public string prefabName;

    public EventObjectInstantiate()
    {
        key = "Instantiate";
        exitNamesArray = new string[] { "OnInstantiate" };
        exitNodes = new EventObject[exitNamesArray.Length];
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        Debug.Log("[Lock::EventObjectInstantiate] OnEnter");

		// A prefabName of Car gives the path Prefabs/Car; if the prefab is missing it only logs,
		// and the chain still continues.
		GameObject prefab = Resources.Load<GameObject>("Prefabs/" + prefabName);

		if (prefab != null) 
		{
			GameObject.Instantiate (prefab);
		} 
		else 
		{
			Debug.Log ("Nothing to instantiate!");
		}

        OnExit();
    }

    public override void OnExit()
    {      
        base.OnExit();

        Debug.Log("[Lock::EventObjectInstantiate] OnExit");
        exitNodes[0].OnPreEnter(eventChainKeyTag);
    }

    public override EventObject GetNewInstance()
    {
        return new EventObjectInstantiate();
    }

    public override EventObject Clone()
    {
        EventObjectInstantiate clone = base.Clone() as EventObjectInstantiate;
        clone.prefabName = prefabName;
        return clone;
    }
}
