/*
 * Checks the event order of BasicCollection. The helper attaches one handler to each of its four
 * events, and each handler appends a tagged line to a shared list, so the list records the order
 * in which the events fired. One test follows Add, Remove and Clear through that log. The other
 * shows that an exception from a BeforeAdded handler reaches the caller and leaves the collection
 * without the item.
 */
using System;
using System.Collections.Generic;
using Pelleren.Collections;
using Xunit;

namespace Pelleren.Tests
{
    public class BasicCollectionTests
    {
        private static BasicCollection<string> CreateLogged(List<string> log)
        {
            BasicCollection<string> collection = new BasicCollection<string>();
            collection.BeforeAdded += item => log.Add("before add " + item);
            collection.Added += item => log.Add("added " + item);
            collection.BeforeRemoved += item => log.Add("before remove " + item);
            collection.Removed += item => log.Add("removed " + item);
            return collection;
        }

        [Fact]
        public void BeforeEventsComeFirstAndClearEmpties()
        {
            List<string> log = new List<string>();
            BasicCollection<string> collection = CreateLogged(log);

            collection.Add("a");
            collection.Add("b");
            collection.Remove("a");
            // Only b is left after a is removed, so Clear is expected to raise before remove b and
            // then removed b, the last two log entries.
            collection.Clear();

            Assert.Equal(new[]
            {
                "before add a", "added a", "before add b", "added b",
                "before remove a", "removed a", "before remove b", "removed b"
            }, log);
            Assert.Equal(0, collection.Count);
        }

        [Fact]
        public void ThrowingBeforeAddedLeavesTheListUnchanged()
        {
            BasicCollection<string> collection = new BasicCollection<string>();
            collection.Add("a");
            // The handler is attached after a is added, so only the add of b throws. A count of 1
            // and no b show that the list did not change.
            collection.BeforeAdded += item => { throw new InvalidOperationException(); };

            Assert.Throws<InvalidOperationException>(() => collection.Add("b"));
            Assert.Equal(1, collection.Count);
            Assert.False(collection.Includes("b"));
        }
    }
}
