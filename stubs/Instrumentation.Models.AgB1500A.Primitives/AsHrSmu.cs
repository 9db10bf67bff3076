// Stand-in for the instrument layer's AsHrSmu: an SMU kind without series resistor (the simulated
// mainframe holds none).
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class AsHrSmu : Smu
    {
        public AsHrSmu(Channel channel, SmuTraits traits) : base(channel, traits) { }
    }
}
