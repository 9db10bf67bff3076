// Stand-in for the instrument layer's SMU sweep data generator base: the forced value of a channel
// at each step (linear or log, single or there and back), at the resolution of the range it is
// output in.
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public abstract class SmuSweepDataGenerator : ChannelDataGenerator
    {
        private readonly Func<double, double> resolution;
        private readonly bool log, dual;
        private readonly double start, stop;
        private readonly int count;

        protected SmuSweepDataGenerator(DatumDescriptor datum, Func<double, double> resolution, bool log, bool dual, double start, double stop, int count) : base(datum)
        {
            this.resolution = resolution;
            this.log = log;
            this.dual = dual;
            this.start = start;
            this.stop = stop;
            this.count = count;
        }

        public override IQualifiedDouble Generate(int index)
        {
            int point = this.dual && index >= this.count ? 2 * this.count - 1 - index : index;
            double value = this.start == this.stop ? this.start
                : this.log ? ExponentialSeries.Sample(this.start, this.stop, this.count, point) : LinearSeries.Sample(this.start, this.stop, this.count, point);
            return new QualifiedDouble(value, int.MaxValue, this.resolution(value), new ValidValidityQualifier());
        }
    }
}
