// Stand-in for the instrument layer's ChannelUnit: a unit of the mainframe on one channel.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public abstract class ChannelUnit
    {
        private readonly Channel channel;

        protected ChannelUnit(Channel channel) { this.channel = channel; }

        public Channel Channel { get { return this.channel; } }
    }
}
