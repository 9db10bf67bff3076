/*
 * Configures and reads direct sampling on one SMU channel. The abstract sampler holds a setup
 * command and an arm command whose buffers carry the sample count, interval, delay and arming
 * event count. The setting accessors clamp and convert values into those buffers, and
 * CollectSetting hands both commands on when the unit supports direct sampling. Feed then reads
 * one two-column block through the subclass's monitor, stamps each row with a time, and lets the
 * subclass split it into voltage and current lists, which the trace and qualify methods read under
 * the shared lock. The IV subclass maps the force side to voltage, and the factories return a null
 * sampler for units without direct sampling.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Analysis.Methods;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest {

    /// <summary>
    /// Subclasses supply the reader and decide which column becomes voltage and which current; all
    /// other sampling state lives here.
    /// </summary>
    public abstract class SmuDirectSampler
        : ChannelSetting<Smu>, ISmuDirectSampler, IInstrumentalSetting, ISmuDirectSamplerSetting, ISmuDirectSamplerBuffer<double, double>, ISmuDirectSamplerOperation {

        /// <summary>
        /// Lower bound for a requested delay; SetDelay raises anything below it, so -50e-6 becomes
        /// -30e-6.
        /// </summary>
        private const double minimumDelay = -30e-6;
        /// <summary>
        /// SetDuration clamps requests into this range and the maximum below, so 50e-3 becomes
        /// 24e-3 and 10e-6 becomes 22e-6.
        /// </summary>
        private const double minimumDuration = 22e-6;
        private const double maximumDuration = 24e-3;

        private readonly Command<Dsmplsetup> dsmplsetup;
        private readonly Command<Dsmplarm> dsmplarm;

        /// <summary>
        /// Wait passed to the monitor's Read in Feed, converted to milliseconds; the constructor
        /// sets it to 1500 ms.
        /// </summary>
        private TimeSpan timeout;
        /// <summary>
        /// Filled only by Feed, through the subclass's Sample, and read under the sync lock by the
        /// trace and qualify methods.
        /// </summary>
        private readonly IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage;
        private readonly IList<Sample<IQualifiedDouble, IQualifiedDouble>> current;
        /// <summary>
        /// Subtracted from sample times and from the reported delay, and added back when a delay is
        /// set, so both stay in the caller's time frame.
        /// </summary>
        private double timeOrigin;

        protected abstract DataFmt1XBin8BReader Monitor { get; }

        protected abstract void Sample(IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide,
            IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage,
            IList<Sample<IQualifiedDouble, IQualifiedDouble>> current);

        protected SmuDirectSampler(ISetupContext context, Smu smu)
            : base(context, smu) {
            this.dsmplsetup = new Command<Dsmplsetup>(new Dsmplsetup(smu.Channel));
            // The interval starts at the finest sampling step; SetDuration or SetInterval replace
            // it later.
            this.dsmplsetup.Buffer.Interval = this.Unit.Traits.DirectSamplingResolution;
            this.dsmplarm = new Command<Dsmplarm>(new Dsmplarm(smu.Channel));
            this.timeout = TimeSpan.FromMilliseconds(1500);
            this.voltage = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
            this.current = new List<Sample<IQualifiedDouble, IQualifiedDouble>>();
            this.timeOrigin = 0;
        }

        /// <summary>
        /// Reports support only; the factories already return a null sampler when this would be
        /// false.
        /// </summary>
        bool ISmuDirectSamplerOperation.Operable {
            get {
                return this.Unit.Traits.SupportingDirectSampling;
            }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Nos {
            get {
                lock (this.sync) {
                    return new IntegralQualifiedDouble(this.GetNos());
                }
            }
            set {
                lock (this.sync) {
                    // The qualified value is cast to int, dropping any fraction.
                    this.SetNos((int)value.ThrowForNull().Value);
                }
            }
        }

        /// <summary>
        /// Plain accessors over the same buffer field, without taking the lock.
        /// </summary>
        public int Nos {
            get {
                return this.GetNos();
            }
            set {
                this.SetNos(value);
            }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Duration {
            get {
                lock (this.sync) {
                    return this.GetDuration();
                }
            }
            set {
                lock (this.sync) {
                    this.SetDuration(value.ThrowForNull());
                }
            }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Interval {
            get {
                lock (this.sync) {
                    return this.GetInterval();
                }
            }
            set {
                lock (this.sync) {
                    this.SetInterval(value.ThrowForNull());
                }
            }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Delay {
            get {
                lock (this.sync) {
                    return this.GetDelay();
                }
            }
            set {
                lock (this.sync) {
                    this.SetDelay(value.ThrowForNull());
                }
            }
        }

        int ISmuDirectSamplerOperation.ArmingEventCount {
            get {
                return this.GetArmingEventCount();
            }
            set {
                this.SetArmingEventCount(value);
            }
        }

        double ISmuDirectSamplerOperation.TimeOrigin {
            get {
                return this.GetTimeOrigin();
            }
            set {
                this.SetTimeOrigin(value);
            }
        }

        /// <summary>
        /// Writes the flush command only when both the setup and arm commands report being cached,
        /// and returns whether it wrote.
        /// </summary>
        bool ISmuDirectSamplerOperation.Flush() {
            if (!this.dsmplsetup.Cached || !this.dsmplarm.Cached) {
                return false;
            }
            this.cuio.Write(new Dsmplflush(this.Unit.Channel));
            return true;
        }

        bool ISmuDirectSamplerOperation.Feed() {

            // Clears the reader's data-ended state before a new block is read.
            this.Monitor.ClearDataEnded();

            var interval = this.dsmplsetup.Buffer.Interval;
            var resolution = this.TimingResolution;
            // The delay is stored shifted by one interval and the time origin (see SetDelay), so
            // this restores the requested delay. Row i is stamped at delay + interval*i: delay
            // 10e-6 and interval 2e-6 give 10e-6, 12e-6, 14e-6.
            var delayAdjustment = this.dsmplsetup.Buffer.Delay + interval - this.timeOrigin;
            var nos = this.dsmplsetup.Buffer.Nos;
            // One row per sample and two columns, the first decoder's value then the second's.
            var buffer = CreateBuffer(nos, 2);

            // Read must report two columns; any other count returns false and leaves the previous
            // samples in place.
            if (this.Monitor.Read((int)this.timeout.TotalMilliseconds, buffer, 0) != 2) {
                return false;
            }

            lock (this.sync) {

                // Earlier results are discarded before refilling, so the lists hold a single
                // block.
                this.voltage.Clear();
                this.current.Clear();
                for (var i = 0; i < nos; i++) {
                    var sample = buffer[i];
                    this.Sample(CreateTime(delayAdjustment + interval*i, resolution), sample[0], sample[1], this.voltage, this.current);
                }
            }

            return true;
        }

        ITrace<double, double> ISmuDirectSamplerBuffer<double, double>.GetVoltageTrace() {
            lock (this.sync) {
                return new CompactTrace<double, double>(0, CreateZeroRange(), CreateSampleArray(this.voltage));
            }
        }

        ITrace<double, double> ISmuDirectSamplerBuffer<double, double>.GetCurrentTrace() {
            lock (this.sync) {
                return new CompactTrace<double, double>(0, CreateZeroRange(), CreateSampleArray(this.current));
            }
        }

        IQualifiedDouble ISmuDirectSamplerBuffer<double, double>.QualifyVoltageAt(double time) {
            // With zero or one sample interpolation has no segment to use, so the value is rounded
            // on the sampling interval instead. The lock keeps Feed from refilling the list meanwhile.
            lock (this.sync) {
                return (this.voltage.Count <= 1) ?
                    LinearInterpolation.Round(time, this.dsmplsetup.Buffer.Interval, this.voltage) : LinearInterpolation.Interpolate(time, this.voltage);
            }
        }

        IQualifiedDouble ISmuDirectSamplerBuffer<double, double>.QualifyCurrentAt(double time) {
            lock (this.sync) {
                // Same choice as for voltage: rounding on the interval with at most one sample,
                // interpolation otherwise.
                return (this.current.Count <= 1) ?
                    LinearInterpolation.Round(time, this.dsmplsetup.Buffer.Interval, this.current) : LinearInterpolation.Interpolate(time, this.current);
            }
        }

        protected double SamplingResolution {
            get {
                return this.Unit.Traits.DirectSamplingResolution;
            }
        }

        protected double TimingResolution {
            get {
                return this.Unit.Traits.DirectSamplingTimingResolution;
            }
        }

        /// <summary>
        /// Runs when the unit changes: both commands are pointed at the new channel and the
        /// interval is reset to that unit's resolution, discarding any earlier interval or duration
        /// setting.
        /// </summary>
        protected override void ConformToUnit(Smu unit) {
            this.dsmplsetup.Buffer.Channel = unit.Channel;
            this.dsmplsetup.Buffer.Interval = unit.Traits.DirectSamplingResolution;
            this.dsmplarm.Buffer.Channel = unit.Channel;
        }

        /// <summary>
        /// Units without direct sampling contribute no commands. The arm command is added with its
        /// cache cleared, the setup command as it is.
        /// </summary>
        protected override void CollectSetting(List<ICommandCache> commands) {
            if (!this.Unit.Traits.SupportingDirectSampling) {
                return;
            }
            commands.Add(this.dsmplsetup);
            commands.Add(this.dsmplarm.ClearCache());
        }

        /// <summary>
        /// Both decoder helpers set the high-speed ADC type on the decoder the SMU creates.
        /// </summary>
        protected static ChannelDataDecoder CreateVmDataDecoder(Smu smu) {
            return smu.CreateVmDataDecoder().SetAdcType(AdcType.HsAdc);
        }

        protected static ChannelDataDecoder CreateImDataDecoder(Smu smu) {
            return smu.CreateImDataDecoder().SetAdcType(AdcType.HsAdc);
        }

        private int GetNos() {
            return this.dsmplsetup.Buffer.Nos;
        }

        private void SetNos(int value) {
            this.dsmplsetup.Buffer.Nos = value;
        }

        private IQualifiedDouble GetDuration() {
            // The duration spans the gaps between samples, so 11 samples at 2e-6 give 20e-6.
            return InstrumentalSetting.Qualify(
                this.dsmplsetup.Buffer.Interval*(this.dsmplsetup.Buffer.Nos - 1),
                this.dsmplsetup.Buffer.Interval
            );
        }

        private void SetDuration(IQualifiedDouble value) {
            var duration = Math.Max(minimumDuration, Math.Min(value.Value, maximumDuration));
            var decimations = LinearInterpolation.Divide(duration, this.Unit.Traits.DirectSamplingResolution) + 1;
            // decimations is the count at the finest resolution; the interval is that resolution
            // times a factor derived from decimations divided by MaxDirectSamplingCount + 1, and
            // the sample count is then recomputed from the adjusted interval.
            var adjustedInterval = this.Unit.Traits.DirectSamplingResolution*(1 + (decimations/(this.Unit.Traits.MaxDirectSamplingCount + 1)));
            this.dsmplsetup.Buffer.Interval = adjustedInterval;
            this.dsmplsetup.Buffer.Nos = LinearInterpolation.Divide(duration, adjustedInterval) + 1;
        }

        private IQualifiedDouble GetInterval() {
            return InstrumentalSetting.Qualify(this.dsmplsetup.Buffer.Interval, this.SamplingResolution);
        }

        private void SetInterval(IQualifiedDouble value) {
            // Requests finer than the sampling resolution are raised to it, so 1e-6 becomes 2e-6
            // when the resolution is 2e-6.
            this.dsmplsetup.Buffer.Interval = this.SamplingResolution < value.Value ? value.Value : this.SamplingResolution;
        }

        private IQualifiedDouble GetDelay() {
            // Reverses the shift applied in SetDelay, so a delay that was set reads back the same
            // up to timing resolution.
            return InstrumentalSetting.Qualify(
                this.dsmplsetup.Buffer.Delay + this.dsmplsetup.Buffer.Interval - this.timeOrigin,
                this.TimingResolution
            );
        }

        private void SetDelay(IQualifiedDouble value) {
            // The request is raised to minimumDelay, shifted back by one interval and forward by
            // the time origin, capped at interval*(MaxDirectSamplingCount - 2), then qualified to
            // the timing resolution. With interval 2e-6, origin 0 and a request of 10e-6, 8e-6 is
            // stored.
            this.dsmplsetup.Buffer.Delay = InstrumentalSetting.Qualify(Math.Min(Math.Max(minimumDelay, value.Value) - this.dsmplsetup.Buffer.Interval + this.timeOrigin,
                this.dsmplsetup.Buffer.Interval*(this.Unit.Traits.MaxDirectSamplingCount - 2)), this.TimingResolution).Value;
        }

        private int GetArmingEventCount() {
            return this.dsmplarm.Buffer.EventCount;
        }

        private void SetArmingEventCount(int value) {
            this.dsmplarm.Buffer.EventCount = value;
        }

        private double GetTimeOrigin() {
            return this.timeOrigin;
        }

        /// <summary>
        /// The stored delay is not rewritten, so the delay read back shifts by the change; samples
        /// already fed keep their times.
        /// </summary>
        private void SetTimeOrigin(double value) {
            this.timeOrigin = value;
        }

        private static IQualifiedDouble CreateTime(double value, double resolution) {
            // Time stamps carry the timing resolution and are marked valid.
            return new QualifiedDouble(value, int.MaxValue, resolution, new ValidValidityQualifier());
        }

        private static IQualifiedDouble[][] CreateBuffer(int m, int n) {
            var buffer = new IQualifiedDouble[m][];
            for (var i = 0; i < buffer.Length; i++) {
                buffer[i] = new IQualifiedDouble[n];
            }
            return buffer;
        }

        private static Range<double, double> CreateZeroRange() {
            return new Range<double, double>(new Sample<double, double>(0, 0), new Sample<double, double>(0, 0));
        }

        /// <summary>
        /// Keeps only the plain values of each sample, dropping their qualifiers.
        /// </summary>
        private static Sample<double, double>[] CreateSampleArray(IList<Sample<IQualifiedDouble, IQualifiedDouble>> samples) {
            var array = new Sample<double, double>[samples.Count];
            for (var i = 0; i < array.Length; i++) {
                var sample = samples[i];
                array[i] = new Sample<double, double>(sample.X.Value, sample.Y.Value);
            }
            return array;
        }

        private static IQualifiedDouble NaN() {
            return new FullScaleQualifiedDouble(Double.NaN);
        }
    }

    /// <summary>
    /// Samples a voltage-forcing SMU directly: the current on the compliance side, the voltage on
    /// the force side; the twin of <see cref="SmuVIDirectSampler"/>.
    /// </summary>
    public class SmuIVDirectSampler : SmuDirectSampler {

        /// <summary>
        /// Rebuilt by ConformToUnit, so after a unit change the reader decodes with that unit's
        /// decoders.
        /// </summary>
        private DataFmt1XBin8BReader monitor;

        public SmuIVDirectSampler(ISetupContext context, Smu smu)
            : base(context, smu) {
            this.monitor = new DataFmt1XBin8BReader(Typesafe.ThrowForNull(context).Cuio, CreateDataDecoders(Typesafe.ThrowForNull(smu)));
        }

        protected override DataFmt1XBin8BReader Monitor {
            get { return this.monitor; }
        }

        protected override void ConformToUnit(Smu unit) {
            base.ConformToUnit(unit);
            this.monitor = new DataFmt1XBin8BReader(this.cuio, CreateDataDecoders(unit));
        }

        protected override void Sample(IQualifiedDouble time, IQualifiedDouble complianceSide, IQualifiedDouble forceSide, IList<Sample<IQualifiedDouble, IQualifiedDouble>> voltage, IList<Sample<IQualifiedDouble, IQualifiedDouble>> current) {
            // Column 1 (force side) is stored as voltage and column 0 (compliance side) as
            // current, matching the decoder order below.
            voltage.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(time, forceSide));
            current.Add(new Sample<IQualifiedDouble, IQualifiedDouble>(time, complianceSide));
        }

        private static ChannelDataDecoder[] CreateDataDecoders(Smu smu) {
            // Current (compliance side) before voltage (force side).
            return new[] { CreateImDataDecoder(smu), CreateVmDataDecoder(smu) };
        }
    }

    public class SmuIVDirectSamplerFactory : ISmuDirectSamplerFactory {

        ISmuDirectSampler ISmuDirectSamplerFactory.Create(ISetupContext context, Smu unit) {
            // Units without direct sampling get a NullSmuDirectSampler instead of a real sampler;
            // a null unit throws.
            if (!unit.ThrowForNull().Traits.SupportingDirectSampling) {
                return new NullSmuDirectSampler();
            }
            return new SmuIVDirectSampler(context, unit);
        }

    }

    public class SmuVIDirectSamplerFactory : ISmuDirectSamplerFactory {

        ISmuDirectSampler ISmuDirectSamplerFactory.Create(ISetupContext context, Smu unit) {
            // Same check as the IV factory; supported units get the VI sampler instead.
            if (!unit.ThrowForNull().Traits.SupportingDirectSampling) {
                return new NullSmuDirectSampler();
            }
            return new SmuVIDirectSampler(context, unit);
        }

    }
}
