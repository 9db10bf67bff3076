// Stand-in for the instrument layer's ChannelCollection: a fixed list of channels, as the monitor
// commands take it; equal to another list with the same channels in the same order.
using System.Linq;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class ChannelCollection
    {
        private readonly Channel[] channels;

        public ChannelCollection(Channel[] channels) { this.channels = (Channel[])channels.Clone(); }

        public Channel[] ToArray() { return (Channel[])this.channels.Clone(); }

        public override bool Equals(object obj)
        {
            ChannelCollection x = obj as ChannelCollection;
            return x != null && x.channels.SequenceEqual(this.channels);
        }

        public override int GetHashCode() { return this.channels.Length; }

        public override string ToString() { return string.Join(" ", this.channels); }
    }
}
