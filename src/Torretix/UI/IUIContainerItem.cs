/*
 * Container row: set up with data and container, refreshed, exposes GameObject.
 */
using UnityEngine;

namespace Torretix.UI
{
    public interface IUIContainerItem
    {
        void Setup(object itemData, IUIContainer container);

        void UpdateState();

        GameObject GetGameObject();
    }
}
