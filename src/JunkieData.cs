/*
 * Stores a junkie's dose timer. Setup attaches only the Junkie behaviour and does not call base.
 */
using UnityEngine;

[System.Serializable]
public class JunkieData : CharacterData
{
    public float timeLeftUntilNextDose;

    public override void SetupComponents(GameObject go)
    {
        go.AddComponent<Junkie>();
    }
}
