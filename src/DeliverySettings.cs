/*
 * Per-truck delivery filter. A new instance has no source or destination lists and has all four
 * load types enabled.
 */
using System.Collections.Generic;

#pragma warning disable 0414

[System.Serializable]
public class DeliverySettings
{
    public List<int> sourceBuildings;
    public List<int> destinationBuildings;    
    public bool[] loadType;

    public DeliverySettings()
    {
        sourceBuildings = null;
        destinationBuildings = null;
        loadType = new bool[4];
        for (int i = 0; i < loadType.Length; i++) 
        {
            loadType[i] = true;
        }
    }
}

#pragma warning restore 0414
