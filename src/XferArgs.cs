/*
 * Pairs a reader or writer with the entry that names where to read or write; the constructor
 * throws for either argument being null.
 */
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public struct XferArgs<TIO, TEntry> where TEntry : XferEntry
    {
        public readonly TIO IO;

        public readonly TEntry Entry;


        public XferArgs(TIO io, TEntry entry)
        {
            this.IO = Typesafe.ThrowForNull<TIO>(io);
            this.Entry = Typesafe.ThrowForNull<TEntry>(entry);
        }
    }
}
