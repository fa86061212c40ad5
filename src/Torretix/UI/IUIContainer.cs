using System;
using UnityEngine;

namespace Torretix.UI
{
    /// <summary>
    /// A UI list that builds its items from data and tells its listeners which item was clicked or
    /// double-clicked. Items report clicks back through MarkItemClicked and ItemDoubleClicked.
    /// </summary>
    public interface IUIContainer
    {
        event Action<object> OnItemClickAction;

        event Action<object> OnItemDoubleClickAction;

        IUIContainerItem CreateItem(object data, GameObject prefab);

        void RemoveItem(object item);

        void Clear();

        void MarkItemClicked(object item);

        void ItemDoubleClicked(object item);
    }
}
