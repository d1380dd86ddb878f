using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelleren.Collections
{
    /// <summary>
    /// Collection class. Implements IEnumerable so that it can be used within the Foreach statement.
    /// </summary>
    public class BasicCollection<ItemType> :
        IReadCollection<ItemType>, IReadWriteCollection<ItemType>
    {
        /// <summary>
        /// Before add event handler
        /// </summary>
        public event AddedEventHandler<ItemType> BeforeAdded;
        /// <summary>
        /// Before remove event handler
        /// </summary>
        public event RemovedEventHandler<ItemType> BeforeRemoved;

        /// <summary>
        /// Added event handler
        /// </summary>
        public event AddedEventHandler<ItemType> Added;
        /// <summary>
        /// Removed event handler
        /// </summary>
        public event RemovedEventHandler<ItemType> Removed;

        /// <summary>
        /// Items live only in this list; every mutation goes through Add, Remove or Clear so that
        /// the events fire.
        /// </summary>
        private List<ItemType> items;

        /// <summary>
        /// Basic collection constructor
        /// </summary>
        public BasicCollection()
        {
            items = new List<ItemType>();
        }

        /// <summary>
        /// Basic collection constructor for ReadCollection
        /// </summary>
        /// <param name="initialItems"></param>
        public BasicCollection(IReadCollection<ItemType> initialItems)
        {
            items = new List<ItemType>();

            // Copies the items, not the source, so later changes to the source are not seen.
            foreach(ItemType item in initialItems)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Basic collection constructor for ReadWrite collection
        /// </summary>
        /// <param name="initialItems"></param>
        public BasicCollection(IReadWriteCollection<ItemType> initialItems)
        {
            items = new List<ItemType>();

            foreach (ItemType item in initialItems)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Basic collection constructor for IEnumerable
        /// </summary>
        /// <param name="initialItems"></param>
        public BasicCollection(IEnumerable<ItemType> initialItems)
        {
            items = new List<ItemType>(initialItems);
        }

        /// <summary>
        /// Gets number of items in collection
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }
      
        /// <summary>
        /// Gets item with given index
        /// </summary>
        /// <param name="index">Index of item</param>
        /// <returns>Requested item</returns>
        public ItemType this[int index]
        {
            get
            {
                return items[index];
            }
        }

        /// <summary>
        /// Add a item to collection
        /// </summary>
        /// <param name="item">New item to be added</param>
        public void Add(ItemType item)
        {
            // Call before being added callback if any
            if(BeforeAdded != null)
            {
                // A BeforeAdded handler that throws stops the add, leaving the list unchanged.
                BeforeAdded(item);
            }

            items.Add(item);

            // Call been added callback if any
            if (Added != null)
            {
                Added(item);
            }
        }

        /// <summary>
        /// Removes item from collection
        /// </summary>
        /// <param name="item">Item to be removed</param>
        public void Remove(ItemType item)
        {
            // An item that is not in the list raises no events
            if (!items.Contains(item))
            {
                return;
            }

            // Call being removed callback if any
            if (BeforeRemoved != null)
            {
                BeforeRemoved(item);
            }

            items.Remove(item);

            // Call been removed callback if any
            if (Removed != null)
            {
                Removed(item);
            }
        }

        /// <summary>
        /// Clear all the items
        /// </summary>
        public void Clear()
        {
            // Call event handler for all items to be removed
            foreach(ItemType item in items)
            {
                // Call being removed callback if any
                if (BeforeRemoved != null)
                {
                    // Every BeforeRemoved fires before any item goes, so a throwing handler leaves
                    // the collection whole.
                    BeforeRemoved(item);
                }
            }

            // A copy is kept because the Removed callbacks run after the list is already cleared.
            List<ItemType> removedItems = new List<ItemType>(items);

            items.Clear();

            // Call event handler for all items to be removed
            foreach (ItemType item in removedItems)
            {
                // Call been removed callback if any
                if (Removed != null)
                {
                    Removed(item);
                }
            }
        }

        /// <summary>
        /// Get an enumerator for collection
        /// </summary>
        /// <returns>Collection enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            // Handlers must not add or remove during enumeration; List's enumerator throws if the
            // list changes.
            return items.GetEnumerator();
        }

        // Use the generic IEnumerator to ensure language type is preserved
        System.Collections.Generic.IEnumerator<ItemType>
            IEnumerable<ItemType>.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Checks whether item is included in collection
        /// </summary>
        /// <param name="item">Item to be tested</param>
        /// <returns>True if item included in collection</returns>
        public bool Includes(ItemType item)
        {
            return items.Contains(item);
        }

        /// <summary>
        /// Get the index of an item in the collection
        /// </summary>
        /// <param name="item">The item to search for</param>
        /// <returns>index of found item, and -1 if item not found.</returns>
        public int IndexOf(ItemType item)
        {
            return items.IndexOf(item);
        }
    }
}
