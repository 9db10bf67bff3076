// Stand-in for the instrument layer's PulsedSmuTraits: the limits of an SMU kind when it pulses.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class PulsedSmuTraits : SmuTraits
    {
        public PulsedSmuTraits(SmuTraits traits) : base(traits) { }
    }
}
