// Stand-in for the instrument layer's SMU range base: one output range with its nominal value, the
// largest value it still holds and its setting resolution.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class SmuRange
    {
        private readonly double nominalValue, absMaxValue, resolution;

        internal SmuRange(double nominalValue, double absMaxValue, double resolution)
        {
            this.nominalValue = nominalValue;
            this.absMaxValue = absMaxValue;
            this.resolution = resolution;
        }

        public double NominalValue { get { return this.nominalValue; } }

        public double AbsMaxValue { get { return this.absMaxValue; } }

        public double Resolution { get { return this.resolution; } }
    }
}
