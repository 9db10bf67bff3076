/*
 * Declares an indexer that exposes its count, its current index and a step to the next index, and
 * a cloneable counter with a completion flag.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IIndexer

    {
        int Count { get; }

        int Index { get; }


        int IndexNext();
    }

    public interface ICounter : ICloneable

    {
        bool Completed { get; }

        ICounter Count();
    }
}
