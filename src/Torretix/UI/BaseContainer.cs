using System;
using System.Collections.Generic;
using UnityEngine;

namespace Torretix.UI
{
    /// <summary>
    /// Plain container: its items are child objects of this transform, kept in items in the order
    /// they were added.
    /// </summary>
    public class BaseContainer : MonoBehaviour, IUIContainer
    {
        public event Action<object> OnItemClickAction;

        public event Action<object> OnItemDoubleClickAction;

        [NonSerialized]
        private List<IUIContainerItem> itemList;

        /// <summary>
        /// Made on first use, so each copy of a container prefab gets a list of its own.
        /// </summary>
        public List<IUIContainerItem> items
        {
            get
            {
                if (itemList == null)
                {
                    itemList = new List<IUIContainerItem>();
                }
                return itemList;
            }
        }

        /// <summary>
        /// Makes a copy of the prefab under this container and sets it up with the data; the prefab
        /// must carry an IUIContainerItem.
        /// </summary>
        public IUIContainerItem CreateItem(object data, GameObject prefab)
        {
            GameObject instance = Instantiate(prefab);
            instance.transform.SetParent(transform, false);
            IUIContainerItem item = instance.GetComponent<IUIContainerItem>();
            item.Setup(data, this);
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Takes in an item built and set up elsewhere; it is moved under this container.
        /// </summary>
        public void AddItem(object item)
        {
            IUIContainerItem containerItem = (IUIContainerItem)item;
            containerItem.GetGameObject().transform.SetParent(transform, false);
            items.Add(containerItem);
        }

        /// <summary>
        /// Takes the item out of the list and destroys its object; an item not in the list is
        /// ignored.
        /// </summary>
        public void RemoveItem(object item)
        {
            IUIContainerItem containerItem = item as IUIContainerItem;
            if (containerItem != null && items.Remove(containerItem))
            {
                Destroy(containerItem.GetGameObject());
            }
        }

        public void Clear()
        {
            foreach (IUIContainerItem item in items)
            {
                if (item as UnityEngine.Object != null)
                {
                    Destroy(item.GetGameObject());
                }
            }
            items.Clear();
        }

        public void MarkItemClicked(object item)
        {
            if (OnItemClickAction != null)
            {
                OnItemClickAction(item);
            }
        }

        public void ItemDoubleClicked(object item)
        {
            if (OnItemDoubleClickAction != null)
            {
                OnItemDoubleClickAction(item);
            }
        }
    }
}
