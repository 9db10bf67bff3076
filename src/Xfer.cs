/*
 * Builds an XferArgs from an io value and an entry, with both type arguments inferred from the
 * call.
 */
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class Xfer
    {
        public static XferArgs<TIO, TEntry> Argue<TIO, TEntry>(TIO io, TEntry entry) where TEntry : XferEntry
        {
            return new XferArgs<TIO, TEntry>(io, entry);
        }
    }
}
