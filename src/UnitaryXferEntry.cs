/*
 * A sealed transfer entry that only carries its id.
 */
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public sealed class UnitaryXferEntry : XferEntry
    {
        public UnitaryXferEntry(String id) : base(id) { }
    }
}
