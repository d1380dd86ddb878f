/*
 * Declares a mutable collection contract with Add, Remove and Clear, and BeforeAdded and
 * BeforeRemoved events alongside Added and Removed.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelleren.Collections
{
    /// <summary>
    /// Does not inherit IReadCollection, so an implementation can be passed as one only if it also
    /// declares that interface.
    /// </summary>
    public interface IReadWriteCollection<ItemType> : IEnumerable<ItemType>
    {

        #region events
        /// <summary>
        /// Uses the same delegate types as Added and Removed, so one handler can be attached at
        /// either stage.
        /// </summary>
        event AddedEventHandler<ItemType> BeforeAdded;
        event RemovedEventHandler<ItemType> BeforeRemoved;

        event AddedEventHandler<ItemType> Added;
        event RemovedEventHandler<ItemType> Removed;
        #endregion events

        #region properties
        int Count { get; }
        ItemType this[int index] { get; }
        #endregion properties

        #region methods
        bool Includes (ItemType item);
        int IndexOf (ItemType item);
        void Add (ItemType item);
        void Remove (ItemType item);
        void Clear ();
        #endregion methods
    }
}
