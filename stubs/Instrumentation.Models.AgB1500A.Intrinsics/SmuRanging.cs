// Stand-in for the instrument layer's SMU ranging base: a named ranging mode with its command
// code (0 is auto ranging).
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class SmuRanging : Descriptor
    {
        private readonly int code;

        internal SmuRanging(string name, int code) : base(name) { this.code = code; }

        public int Code { get { return this.code; } }
    }
}
