/*
 * Reads and writes the sampling traits bytes as Base64 text under a Traits element inside the
 * sampling sub-entry.
 */
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public static class DirectSamplingXferring
    {
        /// <summary>
        /// If the sub-entry is absent, traits keeps whatever the caller passed in.
        /// </summary>
        public static void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.SamplingEntry> xfer, ref byte[] traits)
        {
            ISetReader subset = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref subset);
            if (subset != null)
            {
                IElementReader<byte[]> subEntry = null;
                subset.Get(xfer.Entry.Traits.ToString(), ref subEntry);
                try { traits = subEntry.Read(new Base64Parser()); }
                catch { traits = new byte[] { }; }
            }
        }

        /// <summary>
        /// Unlike Read, this looks up the sub-entry and element and writes with no null check or
        /// fallback.
        /// </summary>
        public static void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.SamplingEntry> xfer, byte[] traits)
        {
            ISetWriter subset = null;
            xfer.IO.Get(xfer.Entry.ToString(), ref subset);
            IElementWriter<byte[]> subEntry = null;
            subset.Get(xfer.Entry.Traits.ToString(), ref subEntry);
            subEntry.Write(new Base64Textizer(), traits);
        }
    }
}
