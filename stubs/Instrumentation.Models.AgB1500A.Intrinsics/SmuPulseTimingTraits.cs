// Stand-in for the instrument layer's SmuPulseTimingTraits: the pulse timing limits of one SMU
// kind (pulse delay, width, period, duty-cycle gap, measurement delay), all in seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public class SmuPulseTimingTraits
    {
        /// <summary>
        /// Timing that allows nothing: every limit is 0. Stands where no pulse output is set.
        /// </summary>
        public static readonly SmuPulseTimingTraits Null = new SmuPulseTimingTraits(
            new TimeTraits(0, 0, 0, 1e-6), new TimeTraits(0, 0, 0, 1e-5), new PeriodTraits(0, 0, 1e-4), new DutyCycleTraits(0), new MeasurementDelayTraits(0, 0, 2e-6));

        /// <summary>
        /// Timing of the simulated mainframe's SMUs.
        /// </summary>
        public static readonly SmuPulseTimingTraits VirtualSmu = new SmuPulseTimingTraits(
            new TimeTraits(0, 1, 0, 1e-6, 0, 1e-4, 1e-3),
            new TimeTraits(5e-4, 2, 1e-3, 1e-5, 5e-4, 1e-3, 2e-3, 5e-3, 1e-2),
            new PeriodTraits(5e-3, 5, 1e-4, 5e-3, 1e-2, 2e-2, 5e-2, 0.1),
            new DutyCycleTraits(1e-3),
            new MeasurementDelayTraits(2e-6, 2, 2e-6));

        private readonly TimeTraits pulseDelay, duration;
        private readonly PeriodTraits period;
        private readonly DutyCycleTraits dutyCycle;
        private readonly MeasurementDelayTraits measurementDelay;

        private SmuPulseTimingTraits(TimeTraits pulseDelay, TimeTraits duration, PeriodTraits period, DutyCycleTraits dutyCycle, MeasurementDelayTraits measurementDelay)
        {
            this.pulseDelay = pulseDelay;
            this.duration = duration;
            this.period = period;
            this.dutyCycle = dutyCycle;
            this.measurementDelay = measurementDelay;
        }

        public TimeTraits PulseDelay { get { return this.pulseDelay; } }

        public TimeTraits Duration { get { return this.duration; } }

        public PeriodTraits Period { get { return this.period; } }

        public DutyCycleTraits DutyCycle { get { return this.dutyCycle; } }

        public MeasurementDelayTraits MeasurementDelay { get { return this.measurementDelay; } }

        public IQualifiedDouble QualifyPulseDelay(double value) { return this.pulseDelay.Qualify(value); }

        public IQualifiedDouble QualifyDuration(double value) { return this.duration.Qualify(value); }

        /// <summary>
        /// The shortest period holding delay, width and the duty-cycle gap, rounded up to the
        /// period resolution and at least the period minimum.
        /// </summary>
        public IQualifiedDouble GetMinPeriod(double delay, double width)
        {
            double resolution = this.period.Resolution;
            double least = Math.Ceiling((delay + width + this.dutyCycle.MinGapSubthreshold) / resolution - 1e-9) * resolution;
            return this.period.Qualify(Math.Max(this.period.MinValue, least));
        }

        /// <summary>
        /// The longest delay that leaves room for the width and the duty-cycle gap in maxPeriod;
        /// negative when even a zero delay does not fit.
        /// </summary>
        public IQualifiedDouble GetMaxPulseDelay(double width, double maxPeriod)
        {
            return this.pulseDelay.Qualify(Math.Min(this.pulseDelay.MaxValue, maxPeriod - width - this.dutyCycle.MinGapSubthreshold));
        }

        public class TimeTraits
        {
            private readonly double minValue, maxValue, defaultValue, resolution;
            private readonly double[] typicals;

            internal TimeTraits(double minValue, double maxValue, double defaultValue, double resolution, params double[] typicals)
            {
                this.minValue = minValue;
                this.maxValue = maxValue;
                this.defaultValue = defaultValue;
                this.resolution = resolution;
                this.typicals = typicals;
            }

            public double MinValue { get { return this.minValue; } }

            public double MaxValue { get { return this.maxValue; } }

            public double DefaultValue { get { return this.defaultValue; } }

            public double Resolution { get { return this.resolution; } }

            public List<IQualifiedDouble> TypicalValues { get { return this.typicals.Select(this.Qualify).ToList(); } }

            internal IQualifiedDouble Qualify(double value) { return new QualifiedDouble(value, int.MaxValue, this.resolution, new ValidValidityQualifier()); }

            /// <summary>
            /// 0 shown as AUTO: the instrument picks the value.
            /// </summary>
            protected IQualifiedDouble CreateAuto() { return new QualifiedDoubleWithAlias(0, int.MaxValue, this.resolution, new ValidValidityQualifier(), "AUTO"); }
        }

        public sealed class PeriodTraits : TimeTraits
        {
            internal PeriodTraits(double minValue, double maxValue, double resolution, params double[] typicals) : base(minValue, maxValue, minValue, resolution, typicals) { }

            public IQualifiedDouble CreateAutoPeriod() { return this.CreateAuto(); }
        }

        public sealed class DutyCycleTraits
        {
            private readonly double minGapSubthreshold;

            internal DutyCycleTraits(double minGapSubthreshold) { this.minGapSubthreshold = minGapSubthreshold; }

            /// <summary>
            /// The least time a period must leave after the pulse (or aperture) ends [s].
            /// </summary>
            public double MinGapSubthreshold { get { return this.minGapSubthreshold; } }
        }

        public sealed class MeasurementDelayTraits : TimeTraits
        {
            public static readonly List<IQualifiedDouble> Typicals = new MeasurementDelayTraits(0, 0, 2e-6, 1e-4, 2e-4, 5e-4, 1e-3).TypicalValues;

            internal MeasurementDelayTraits(double minValue, double maxValue, double resolution, params double[] typicals) : base(minValue, maxValue, minValue, resolution, typicals) { }

            public IQualifiedDouble CreateAutoMeasurementDelay() { return this.CreateAuto(); }
        }
    }
}
