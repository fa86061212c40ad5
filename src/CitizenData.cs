/*
 * Character data whose setup adds the Citizen touch component.
 */
using System;
using UnityEngine;

[Serializable]
public class CitizenData : CharacterData
{
    public override void SetupComponents(GameObject go)
    {
        go.AddComponent<Citizen>();
    }
}
