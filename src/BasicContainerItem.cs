/*
 * Empty implementation of the container item interface; its setup and state refresh do nothing,
 * and it only hands back its own game object.
 */
using Torretix.UI;
using UnityEngine;

public class BasicContainerItem : MonoBehaviour, IUIContainerItem
{
    public void Setup(object itemData, IUIContainer container)
    {
        
    }

    public void UpdateState()
    {
        
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
