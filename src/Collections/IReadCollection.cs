/*
 * Declares a read-only collection contract: per-item notification delegates and an interface
 * giving count, positional access and membership lookup, with change events but no way to change
 * the contents.
 */
using System.Collections;
using System.Collections.Generic;

namespace Pelleren.Collections
{
    #region public delegate void AddedEventHandler<ItemType> (ItemType item)
    public delegate void AddedEventHandler<ItemType> (ItemType item);
    #endregion public delegate void AddedEventHandler (ItemType item)

    #region public delegate void RemovedEventHandler<ItemType> (ItemType item)
    public delegate void RemovedEventHandler<ItemType> (ItemType item);
    #endregion public delegate void RemovedEventHandler (ItemType item)

    #region public interface IReadCollection<ItemType> : IEnumerable
    /// <summary>
    /// Has no Add or Remove, so holders of this interface can only learn of changes through the
    /// Added and Removed events.
    /// </summary>
    public interface IReadCollection<ItemType> : IEnumerable<ItemType>
    {

        #region events
        event AddedEventHandler<ItemType> Added;
        event RemovedEventHandler<ItemType> Removed;
        #endregion events

        #region properties
        int Count { get; }
        ItemType this [int index] { get; }
        #endregion properties

        #region methods
        bool Includes (ItemType item);
        int IndexOf (ItemType item);
        #endregion methods
    }
    #endregion public interface IReadCollection : IEnumerable
}
