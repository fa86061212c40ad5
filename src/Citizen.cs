/*
 * Touch handler that shows a "citizen_select" thought through this object's ThoughtController.
 */
using UnityEngine;

public class Citizen : MonoBehaviour, ITouchable
{
    public void Awake()
    {
    }

    public void ProcessTouch(Vector3 pos)
    {
        ThoughtManager.Instance.ForceCreateThought("citizen_select", GetComponent<ThoughtController>());
    }
}
