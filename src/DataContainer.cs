/*
 * Base ScriptableObject data asset; GetData yields null unless a subclass overrides it.
 */
using UnityEngine;

public class DataContainer<T> : ScriptableObject where T : class
{
    public virtual T GetData()
    {
        return null;
    }
}
