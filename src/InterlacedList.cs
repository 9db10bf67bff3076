/*
 * Keeps items in a list sorted by integer key, and places each item at the key Interlace.Index
 * computes from its position, so reading Values later yields the items in key order.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using System.Collections.Generic;
    using DataModels;
    
    // Sorted List which be alingnment when items aligned.
    public class InterlacedList<T> : SortedList<int, T>
    {
        public InterlacedList() : base() { }
        public InterlacedList(int capacity) : base(capacity) { }

        /// <summary>
        /// Writing through the indexer replaces any item already stored at that key and does not
        /// throw.
        /// </summary>
        public void Arrange(int offset, int gain, IList<T> items)
        {
            for (int i = 0; i < items.Count; ++i)
                base[Interlace.Index(offset, gain, i)] = items[i];
        }

        public void Arrange(int alignment, int offset, int gain, IList<T> items, int index, int count)
        {
            // Rejects a negative index or count, and any window that runs past the end of items; a
            // count of zero stores nothing.
            if (index < 0 || count < 0 || (index + count) > items.Count)
                throw new ArgumentOutOfRangeException();

            for (int i = 0; i < count; ++i)
                base[Interlace.Index(alignment, offset, gain, i)] = items[index + i];
        }

    }

}
