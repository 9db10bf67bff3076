// Stand-in for the instrument layer's Smu: a source/monitor unit on one channel, with its traits
// and the decoders of its voltage (Vm) and current (Im) data.
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class Smu : ChannelUnit
    {
        private readonly SmuTraits traits;

        public Smu(Channel channel, SmuTraits traits) : base(channel) { this.traits = traits; }

        public SmuTraits Traits { get { return this.traits; } }

        public ChannelDataDecoder CreateVmDataDecoder() { return this.CreateVmDataDecoder(null); }

        public ChannelDataDecoder CreateVmDataDecoder(DatumDescriptor datum) { return new ChannelDataDecoder(this.Channel, false, datum); }

        public ChannelDataDecoder CreateImDataDecoder() { return this.CreateImDataDecoder(null); }

        public ChannelDataDecoder CreateImDataDecoder(DatumDescriptor datum) { return new ChannelDataDecoder(this.Channel, true, datum); }

        /// <summary>
        /// The simulated data come unranged and exact, so ranging and ADC setting do not change
        /// the decoding.
        /// </summary>
        public ChannelDataDecoder CreateImDataDecoder(DatumDescriptor datum, SmuImRanging ranging, Ait ait) { return this.CreateImDataDecoder(datum); }
    }
}
