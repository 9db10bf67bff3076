// Stand-in for the instrument layer's ChannelDataDecoder: names one data column, a channel's
// measured voltage or current, and the datum it is read as.
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class ChannelDataDecoder
    {
        private readonly Channel channel;
        private readonly bool current;
        private readonly DatumDescriptor datum;

        internal ChannelDataDecoder(Channel channel, bool current, DatumDescriptor datum)
        {
            this.channel = channel;
            this.current = current;
            this.datum = datum;
        }

        public DatumDescriptor Datum { get { return this.datum; } }

        internal Channel Channel { get { return this.channel; } }

        /// <summary>
        /// True for the current (Im) column, false for the voltage (Vm) column.
        /// </summary>
        internal bool Current { get { return this.current; } }

        /// <summary>
        /// The simulated data are exact whatever A/D converter measures them, so only the chaining
        /// is kept.
        /// </summary>
        public ChannelDataDecoder SetAdcType(AdcType adcType) { return this; }
    }
}
