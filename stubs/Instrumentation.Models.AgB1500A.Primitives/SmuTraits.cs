// Stand-in for the instrument layer's SmuTraits: the ranges and limits of one medium-power SMU kind
// (+-100 V, +-100 mA, 2 W), answered from one plain table.
using System;
using System.Collections.Generic;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SmuTraits
    {
        public static readonly SmuTraits MediumPower = new SmuTraits(1e-9, 1e-6, 2.0, 2.0);

        private static readonly double[] VRanges = { 0.5, 2, 5, 20, 40, 100 };
        private static readonly double[] IRanges = { 1e-9, 1e-8, 1e-7, 1e-6, 1e-5, 1e-4, 1e-3, 1e-2, 0.1 };

        /// <summary>
        /// Output limits {|V|, |I|}: up to 20 V a source may drive 100 mA, up to 40 V 50 mA, up to
        /// 100 V 20 mA.
        /// </summary>
        private static readonly double[][] Limits = { new[] { 20.0, 0.1 }, new[] { 40.0, 0.05 }, new[] { 100.0, 0.02 } };

        private static readonly double[] TypicalVs = { 0.5, 1, 2, 5, 10, 20, 40, 100 };
        private static readonly double[] TypicalPowers = { 0.01, 0.1, 0.5, 1, 2 };

        /// <summary>
        /// A range's setting resolution is its nominal value times this; a range holds up to 5 %
        /// over its nominal value, the top range only up to the output limit.
        /// </summary>
        private const double ResolutionRatio = 5e-5;
        private const double Headroom = 1.05;

        private readonly double minIRange, minPulsedIRange, maxPower, maxPulsedPower;

        private SmuTraits(double minIRange, double minPulsedIRange, double maxPower, double maxPulsedPower)
        {
            this.minIRange = minIRange;
            this.minPulsedIRange = minPulsedIRange;
            this.maxPower = maxPower;
            this.maxPulsedPower = maxPulsedPower;
        }

        /// <summary>
        /// The pulsed view of x: its current ranges start at the lowest pulsed range and its power
        /// limit is the pulsed one.
        /// </summary>
        protected SmuTraits(SmuTraits x) : this(x.minPulsedIRange, x.minPulsedIRange, x.maxPulsedPower, x.maxPulsedPower) { }

        public bool OutputVoltageComparisonApplicable { get { return true; } }

        public bool PowerComplianceApplicable { get { return true; } }

        public double MaxPower { get { return this.maxPower; } }

        public double MaxPulsedPower { get { return this.maxPulsedPower; } }

        /// <summary>
        /// The largest |V| a pulse may swing across zero between base and peak.
        /// </summary>
        public double MaxBipolarPulsedVs { get { return 40; } }

        public SmuPulseTimingTraits PulseTiming { get { return SmuPulseTimingTraits.VirtualSmu; } }

        public bool SupportingDirectSampling { get { return true; } }

        /// <summary>
        /// Resolution of the direct-sampling interval and of the sample times [s].
        /// </summary>
        public double DirectSamplingResolution { get { return 2e-6; } }

        public double DirectSamplingTimingResolution { get { return 1e-7; } }

        public int MaxDirectSamplingCount { get { return 10000; } }

        public ICollection<Cmm.Modes> GetMonitorables()
        {
            return new[] { Cmm.Modes.ComplianceSide, Cmm.Modes.CurrentMeasurement, Cmm.Modes.VoltageMeasurement, Cmm.Modes.Tracking };
        }

        public double GetMaxOutputVoltageComparison() { return VRanges[VRanges.Length - 1]; }

        public IQualifiedDouble[] GetTypicalOutputVoltageComparisons()
        {
            return new[] { SetupIntrinsic.CreateOutputVoltageComparisonOff() }.Concat(Qualify(TypicalVs, this.CreateAutoRangingVsValue)).ToArray();
        }

        /// <summary>
        /// The smallest range holding |value|; the top range for anything larger.
        /// </summary>
        public SmuVsRange GetVsRange(SmuVsRanging ranging, double value) { return Pick(VRanges, 0, value, (n, m, r) => new SmuVsRange(n, m, r)); }

        public SmuIsRange GetIsRange(SmuIsRanging ranging, double value) { return Pick(IRanges, this.minIRange, value, (n, m, r) => new SmuIsRange(n, m, r)); }

        public SmuIsRange GetPulsedIsRange(SmuIsRanging ranging, double value) { return Pick(IRanges, this.minPulsedIRange, value, (n, m, r) => new SmuIsRange(n, m, r)); }

        public IQualifiedDouble CreateAutoRangingVsValue(double value) { return Qualify(value, this.GetVsRange(SmuVsRanging.VsAuto, value).Resolution); }

        public IQualifiedDouble CreateAutoRangingIsValue(double value) { return Qualify(value, this.GetIsRange(SmuIsRanging.IsAuto, value).Resolution); }

        public IQualifiedDouble CreateAutoRangingPulsedIsValue(double value) { return Qualify(value, this.GetPulsedIsRange(SmuIsRanging.IsAuto, value).Resolution); }

        /// <summary>
        /// The largest |V| a source may reach while |current| flows; 0 above the current limit.
        /// </summary>
        public double GetMaxVsFor(double current)
        {
            double[] row = Limits.LastOrDefault(l => Math.Abs(current) <= l[1]);
            return row == null ? 0 : row[0];
        }

        /// <summary>
        /// The largest |I| a source may drive at |voltage|; 0 above the voltage limit.
        /// </summary>
        public double GetMaxIsFor(double voltage)
        {
            double[] row = Limits.FirstOrDefault(l => Math.Abs(voltage) <= l[0]);
            return row == null ? 0 : row[1];
        }

        // Pulse peak, pulse base and compliance obey the same output limits; base and peak do not
        // limit each other.
        public double GetMaxIPulsePeakForVCompliance(double voltage) { return this.GetMaxIsFor(voltage); }

        public double GetMaxIPulseBaseForVCompliance(double voltage) { return this.GetMaxIsFor(voltage); }

        public double GetMaxIPulseBaseForIPulsePeak(double current) { return this.GetMaxIsFor(0); }

        public double GetMaxVComplianceForIPulsePeak(double current) { return this.GetMaxVsFor(current); }

        public double GetMaxVComplianceForIPulseBase(double current) { return this.GetMaxVsFor(current); }

        public double GetMaxVPulsePeakForICompliance(double current) { return this.GetMaxVsFor(current); }

        public double GetMaxVPulseBaseForICompliance(double current) { return this.GetMaxVsFor(current); }

        public double GetMaxVPulseBaseForVPulsePeak(double voltage) { return this.GetMaxVsFor(0); }

        public double GetMaxIComplianceForVPulsePeak(double voltage) { return this.GetMaxIsFor(voltage); }

        public double GetMaxIComplianceForVPulseBase(double voltage) { return this.GetMaxIsFor(voltage); }

        /// <summary>
        /// The pulse timing limits, which are the same in every pulsed current range (the key).
        /// </summary>
        public KeyValuePair<SmuIsRange, SmuPulseTimingTraits> GetPulseTimingForIPulsePeak(double current)
        {
            return new KeyValuePair<SmuIsRange, SmuPulseTimingTraits>(this.GetPulsedIsRange(SmuIsRanging.IsAuto, current), this.PulseTiming);
        }

        public KeyValuePair<SmuIsRange, SmuPulseTimingTraits> GetPulseTimingForICompliance(double current) { return this.GetPulseTimingForIPulsePeak(current); }

        public IQualifiedDouble[] GetTypicalVSources() { return Qualify(TypicalVs, this.CreateAutoRangingVsValue); }

        public IQualifiedDouble[] GetTypicalVCompliances() { return this.GetTypicalVSources(); }

        public IQualifiedDouble[] GetTypicalVPulsePeaks() { return this.GetTypicalVSources(); }

        public IQualifiedDouble[] GetTypicalVPulseBases() { return this.GetTypicalVSources(); }

        public IQualifiedDouble[] GetTypicalPulsedVCompliances() { return this.GetTypicalVSources(); }

        public IQualifiedDouble[] GetTypicalISources() { return Qualify(IRanges.Where(i => i >= this.minIRange), this.CreateAutoRangingIsValue); }

        public IQualifiedDouble[] GetTypicalICompliances() { return this.GetTypicalISources(); }

        public IQualifiedDouble[] GetTypicalIPulsePeaks() { return Qualify(IRanges.Where(i => i >= this.minPulsedIRange), this.CreateAutoRangingPulsedIsValue); }

        public IQualifiedDouble[] GetTypicalIPulseBases() { return this.GetTypicalIPulsePeaks(); }

        public IQualifiedDouble[] GetTypicalPulsedICompliances() { return this.GetTypicalIPulsePeaks(); }

        public IQualifiedDouble[] GetTypicalPowerCompliances() { return Qualify(TypicalPowers.Where(p => p <= this.maxPower), p => Qualify(p, 1e-3)); }

        public IQualifiedDouble[] GetTypicalPulsedPowerCompliances() { return Qualify(TypicalPowers.Where(p => p <= this.maxPulsedPower), p => Qualify(p, 1e-3)); }

        private static T Pick<T>(double[] nominals, double lowest, double value, Func<double, double, double, T> create)
        {
            double[] usable = nominals.Where(n => n >= lowest).ToArray();
            double top = usable[usable.Length - 1];
            double nominal = usable.FirstOrDefault(n => Math.Abs(value) <= AbsMax(n, top), top);
            return create(nominal, AbsMax(nominal, top), nominal * ResolutionRatio);
        }

        private static double AbsMax(double nominal, double top) { return nominal == top ? top : nominal * Headroom; }

        private static IQualifiedDouble Qualify(double value, double resolution)
        {
            return new QualifiedDouble(value, int.MaxValue, resolution, new ValidValidityQualifier());
        }

        private static IQualifiedDouble[] Qualify(IEnumerable<double> values, Func<double, IQualifiedDouble> qualify) { return values.Select(qualify).ToArray(); }
    }
}
