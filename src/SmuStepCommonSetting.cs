/*
 * Holds the common timing and mode settings of a stepped measurement and the fixed set of commands
 * that carry them. Aperture time lives in the ait buffer, while hold time and step time live in
 * the mct buffer. Setting the aperture raises the step time when the two would collide, setting
 * the step time lowers the aperture, and a step time of 0 means AUTO and skips both checks. Read
 * and Write persist the aperture and the step time under named entries. CollectSetting emits the
 * commands in a fixed order, and TestStillness reports whether they are cached.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Generic;
    using AttrTools;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Transport;
    using Agilent.B1500.DataModels;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    public class SmuStepCommonSetting : InstrumentalSetting, ISmuStepCommonSetting
    {
        public SmuStepCommonSetting(ISetupContext context) : base(context)
        {
            this.mm29 = new Command<Mm29>();
            this.wncc = new Command<Wncc>();
            this.watSource = new Command<Wat>();
            this.watSource.Buffer.Type = Wat.Types.Source;
            this.watMonitor = new Command<Wat>();
            this.watMonitor.Buffer.Type = Wat.Types.Monitor;
            this.wm = new Command<Wm>();
            this.wm.Buffer.AutoSweepAbort = AutoSweepAbortSwitch.Off;
            this.wm.Buffer.PostSweepOutput = PostSweepOutput.StartValue;
            this.errmsk = new Command<Errmsk>();
            this.errmsk.Buffer.ErrorCode = new ErrorCode(227);
            this.errmsk.Buffer.ErrorReport = Errmsk.ErrorReports.Enabled;
            this.ait = new Command<AitHsTime>();
            this.mct = new Command<Mct>();
            this.dataReady = new Command<XxParam3>(new XxParam3(XxParam3.Mode.WarmUp));
            this.speedControl = new Command<XxParam4>(new XxParam4(XxParam4.Mode.Off));
            // A null-object direct-sampling setting; both DirectSampling views return this same
            // instance.
            this.directSampling = new NullSmuDirectSamplingCommonSetting();
        }

        /// <summary>
        /// Interface accessors run under the sync lock; the setter rejects null.
        /// </summary>
        IQualifiedDouble ISmuMonitorCommonSetting.ApertureTime   { get { lock (this.sync) return this.GetApertureTime(); } set { lock (this.sync) this.SetApertureTime(value.ThrowForNull()); } }
        IQualifiedDouble[] ISmuMonitorCommonSetting.ApertureTimes { get { lock (this.sync) return SmuStepCommonSetting.GetApertureTimes(); } }
        /// <summary>
        /// Aperture delay is not supported here: it reads NaN, writes are ignored, and the list of
        /// choices is empty.
        /// </summary>
        IQualifiedDouble ISmuMonitorCommonSetting.ActualApertureDelay { get { lock (this.sync) return new FullScaleQualifiedDouble(double.NaN); } }
        IQualifiedDouble ISmuMonitorCommonSetting.ApertureDelay { get { lock (this.sync) return new FullScaleQualifiedDouble(double.NaN); } set { } }
        IQualifiedDouble[] ISmuMonitorCommonSetting.ApertureDelays { get { return new IQualifiedDouble[0]; } }
        ISmuDirectSamplingCommonSetting ISmuMonitorCommonSetting.DirectSampling { get { return this.directSampling; } }
        IQualifiedDouble ISmuStepCommonSetting.StepTime       { get { lock (this.sync) return this.GetStepTime(); } set { lock (this.sync) this.SetStepTime(value.ThrowForNull()); } }
        IQualifiedDouble[] ISmuStepCommonSetting.StepTimes    { get { lock (this.sync) return SmuStepCommonSetting.GetStepTimes(); } }
        /// <summary>
        /// Unlike the interface accessors, this property takes no lock.
        /// </summary>
        public IQualifiedDouble HoldTime                { get { return this.GetHoldTime(); } set { this.SetHoldTime(value.ThrowForNull()); } }
        public bool AutoSweepAborting { get { return this.wm.Buffer.AutoSweepAbort.Equals(AutoSweepAbortSwitch.On); } set { this.wm.Buffer.AutoSweepAbort = value.Condition(AutoSweepAbortSwitch.On, AutoSweepAbortSwitch.Off); } }
        /// <summary>
        /// Reports 0 while the step time is AUTO, because the AUTO value is 0.
        /// </summary>
        public double Interval { get { return this.GetStepTime().Value; } }

        ISmuDirectSamplingCommonOperator ISmuMeasurementCommonSetting.DirectSampling { get { return this.directSampling; } }
        /// <summary>
        /// True only when every listed command reports Cached.
        /// </summary>
        public bool TestStillness() { return this.mm29.Cached && this.wncc.Cached && this.watSource.Cached && this.watMonitor.Cached && this.wm.Cached && this.errmsk.Cached && this.ait.Cached && this.dataReady.Cached && this.speedControl.Cached; }
        public void PresetAdcSetting() { this.Context.HsAdcSetting = (AitHs)this.ait.Buffer.Clone(); }
        /// <summary>
        /// Null throws; an empty array leaves the current channel list unchanged.
        /// </summary>
        public void PresetMonitorChannels(Channel[] channels) { if (channels.ThrowForNull().Length > 0) this.mm29.Buffer.Channels = new ChannelCollection(channels); }
        /// <summary>
        /// A missing entry leaves both settings untouched. The aperture is applied before the step
        /// time, so when the stored values conflict, the stored step time wins and the aperture is
        /// pulled down to fit it.
        /// </summary>
        public void Read(XferArgs<ISetReader, IvTracerSettingXferEntry.StepCommonEntry> xfer)
        {
            ISetReader entry = null;
            xfer.IO.Get(xfer.Entry.ToString(), out entry);

            if (entry == null)
                return;

            IElementReader<IQualifiedDouble> reader = null;
            entry.Get(xfer.Entry.MeasurementTime.ToString(), out reader);
            this.SetApertureTime(reader.Read(new QualifiedDoubleValueParser()));
                
            IElementReader<IQualifiedDouble> reader2 = null;
            entry.Get(xfer.Entry.StepTime.ToString(), out reader2);
            this.SetStepTime(reader2.Read(new QualifiedDoubleValueParser()));
        }

        /// <summary>
        /// Writes the same two entries under the same names that Read looks up, aperture first.
        /// </summary>
        public void Write(XferArgs<ISetWriter, IvTracerSettingXferEntry.StepCommonEntry> xfer)
        {
            ISetWriter entry = null;
            xfer.IO.Get(xfer.Entry.ToString(), out entry);

            IElementWriter<IQualifiedDouble> writer = null;
            entry.Get(xfer.Entry.MeasurementTime.ToString(), out writer);
            writer.Write(new QualifiedDoubleValueTextizer(), this.GetApertureTime());

            IElementWriter<IQualifiedDouble> writer2 = null;
            entry.Get(xfer.Entry.StepTime.ToString(), out writer2);
            writer2.Write(new QualifiedDoubleValueTextizer(), this.GetStepTime());
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
            commands.Add(this.mm29);
            commands.Add(this.wncc);
            commands.Add(this.watSource);
            commands.Add(this.watMonitor);
            commands.Add(this.wm);
            commands.Add(this.errmsk);
            commands.Add(this.ait);
            commands.Add(this.mct);
            commands.Add(this.dataReady);
            commands.Add(this.speedControl);
        }

        /// <summary>
        /// Aperture, hold and step times are backed directly by command buffers, so any change
        /// alters what CollectSetting sends.
        /// </summary>
        private double ApertureTimeSetting { get { return this.ait.Buffer.ApertureTime; } set { this.ait.Buffer.ApertureTime = value; } }
        private double HoldTimeSetting { get { return this.mct.Buffer.HoldTime; } set { this.mct.Buffer.HoldTime = value; } }
        private double StepTimeSetting { get { return this.mct.Buffer.Period; } set { this.mct.Buffer.Period = value; } }
        private IQualifiedDouble GetApertureTime() { return InstrumentalSetting.Qualify(this.ApertureTimeSetting, SmuStepCommonSetting.ApertureTimeResolution); }
        private IQualifiedDouble GetHoldTime() { return InstrumentalSetting.Qualify(this.HoldTimeSetting, SmuStepCommonSetting.HoldTimeResolution); }
        /// <summary>
        /// A stored 0 is reported as the AUTO alias rather than as a 0 s period.
        /// </summary>
        private IQualifiedDouble GetStepTime() { return this.StepTimeSetting == 0d ? SmuStepCommonSetting.CreateAutoStepTime() : InstrumentalSetting.Qualify(this.StepTimeSetting, SmuStepCommonSetting.StepTimeResolution); }

        /// <summary>
        /// The step time is conformed after the aperture is stored, so it may be raised to keep the
        /// margin.
        /// </summary>
        private void SetApertureTime(IQualifiedDouble value) 
        {
            this.SetApertureTimeInRange(value.Value);
            this.ConformStepTimeToApertureTime();
        }

        private void SetHoldTime(IQualifiedDouble value) { this.SetHoldTimeInRange(value.Value); }
        /// <summary>
        /// The aperture is conformed after the step time is stored, so it may be lowered to fit.
        /// </summary>
        private void SetStepTime(IQualifiedDouble value)
        {
            this.SetStepTimeInRange(value.Value);
            this.ConformApertureTimeToStepTime();
        }

        /// <summary>
        /// Clipped to [2 µs, 20 ms] and rounded to the 2 µs grid; 1 µs becomes 2 µs and 50 ms
        /// becomes 20 ms.
        /// </summary>
        private void SetApertureTimeInRange(double value) { this.ApertureTimeSetting = InstrumentalSetting.Round(InstrumentalSetting.Clip(value, SmuStepCommonSetting.ApertureTimeLowerLimit, SmuStepCommonSetting.ApertureTimeUpperLimit), SmuStepCommonSetting.ApertureTimeResolution); }

        /// <summary>
        /// Makes the step time at least the aperture plus the ErrmskSetting margin. With a 1 ms
        /// aperture, the bound is 1.032 ms, so a 1.0 ms step time is raised. If rounding the bound
        /// to the 0.1 ms step grid still lands below it, for example at 1.0 ms, the retry rounds
        /// 1.132 ms and yields 1.1 ms.
        /// </summary>
        private void ConformStepTimeToApertureTime()
        {
            if (this.StepTimeSetting == 0d)
                return; // step time: AUTO

            // The bound is on the 2 µs aperture grid, so the comparison below also rounds the step
            // time to that grid.
            var lower = InstrumentalSetting.Round(this.ApertureTimeSetting + SmuStepCommonSetting.ErrmskSetting, SmuStepCommonSetting.ApertureTimeResolution);

            if (InstrumentalSetting.Round(this.StepTimeSetting, SmuStepCommonSetting.ApertureTimeResolution) >= lower)
                return; // valid step time

            this.StepTimeSetting = InstrumentalSetting.Round(lower, SmuStepCommonSetting.StepTimeResolution);

            if (InstrumentalSetting.Round(this.StepTimeSetting, SmuStepCommonSetting.ApertureTimeResolution) < lower)
                this.StepTimeSetting = InstrumentalSetting.Round(lower + SmuStepCommonSetting.StepTimeResolution, SmuStepCommonSetting.StepTimeResolution);
        }

        private void SetHoldTimeInRange(double value) { this.HoldTimeSetting = InstrumentalSetting.Round(InstrumentalSetting.Clip(value, SmuStepCommonSetting.HoldTimeLowerLimit, SmuStepCommonSetting.HoldTimeUpperLimit), SmuStepCommonSetting.HoldTimeResolution); }
        /// <summary>
        /// 0 is kept as AUTO and not clipped up to 0.5 ms; any other value is clipped to [0.5 ms, 5
        /// s] and rounded to the 0.1 ms grid.
        /// </summary>
        private void SetStepTimeInRange(double value) { this.StepTimeSetting = value == 0d ? 0d : InstrumentalSetting.Round(InstrumentalSetting.Clip(value, SmuStepCommonSetting.StepTimeLowerLimit, SmuStepCommonSetting.StepTimeUpperLimit), SmuStepCommonSetting.StepTimeResolution); }

        /// <summary>
        /// Limits the aperture to the step time minus the margin. A 1 ms step time gives an upper
        /// bound of 0.968 ms, so a 2 ms aperture drops to 0.968 ms; even the 0.5 ms minimum step
        /// time gives 468 µs, which is above the 2 µs aperture floor.
        /// </summary>
        private void ConformApertureTimeToStepTime()
        {
            if (this.StepTimeSetting == 0d)
                return; // step time: AUTO

            var upper = InstrumentalSetting.Round(this.StepTimeSetting - SmuStepCommonSetting.ErrmskSetting, SmuStepCommonSetting.ApertureTimeResolution);

            if (this.ApertureTimeSetting <= upper)
                return; // valid aperture time

            this.ApertureTimeSetting = upper;
        }

        /// <summary>
        /// These are suggested values only; the setter accepts any value in range.
        /// </summary>
        private static IQualifiedDouble[] GetApertureTimes()
        {
            return new IQualifiedDouble[]
            {
                new FullScaleQualifiedDouble(10u.Micro().Second()),
                new FullScaleQualifiedDouble(20u.Micro().Second()),
                new FullScaleQualifiedDouble(50u.Micro().Second()),
                new FullScaleQualifiedDouble(100u.Micro().Second()),
                new FullScaleQualifiedDouble(200u.Micro().Second()),
                new FullScaleQualifiedDouble(500u.Micro().Second()),
                new FullScaleQualifiedDouble(1.Milli().Second()),
                new FullScaleQualifiedDouble(2.Milli().Second()),
                new FullScaleQualifiedDouble(5.Milli().Second()),
                new FullScaleQualifiedDouble(10.Milli().Second()),
                new FullScaleQualifiedDouble(20.Milli().Second())
            };
        }

        /// <summary>
        /// There is no AUTO entry in this list, even though the setter accepts 0 as AUTO.
        /// </summary>
        private static IQualifiedDouble[] GetStepTimes()
        {
            return new IQualifiedDouble[]
            {
                new FullScaleQualifiedDouble(500u.Micro().Second()),
                new FullScaleQualifiedDouble(1.Milli().Second()),
                new FullScaleQualifiedDouble(2.Milli().Second()),
                new FullScaleQualifiedDouble(5.Milli().Second()),
                new FullScaleQualifiedDouble(10.Milli().Second()),
                new FullScaleQualifiedDouble(20.Milli().Second())
            };
        }

        /// <summary>
        /// An alias whose reported value is 0 and whose label is AUTO, matching the stored 0 that
        /// means AUTO.
        /// </summary>
        private static IQualifiedDouble CreateAutoStepTime() { return new QualifiedDoubleWithAlias(0d, int.MaxValue, StepTimeLowerLimit, new ValidValidityQualifier(), "AUTO"); }

        /// <summary>
        /// The limits and resolutions are in seconds, matching the 10 µs to 20 ms choices offered
        /// above.
        /// </summary>
        private const double ApertureTimeResolution = 2e-06;
        private const double ApertureTimeLowerLimit = 2e-06;
        private const double ApertureTimeUpperLimit = 0.02;
        private const double HoldTimeResolution = 0.01;
        private const double HoldTimeLowerLimit = 0d;
        private const double HoldTimeUpperLimit = 655.35;
        private const double StepTimeResolution = 0.0001;
        private const double StepTimeLowerLimit = 0.0005;
        private const double StepTimeUpperLimit = 5d;
        /// <summary>
        /// The margin kept between aperture time and step time by both conform methods.
        /// </summary>
        private const double ErrmskSetting = 3.2e-05;

        private Command<Mm29> mm29;
        private Command<Wncc> wncc;
        private Command<Wat> watSource;
        private Command<Wat> watMonitor;
        private Command<Wm> wm;
        private Command<Errmsk> errmsk;
        /// <summary>
        /// Carries the aperture time; its buffer is also cloned into the context by
        /// PresetAdcSetting.
        /// </summary>
        private Command<AitHsTime> ait;
        /// <summary>
        /// Carries both the hold time and the step period.
        /// </summary>
        private Command<Mct> mct;
        private Command<XxParam3> dataReady;
        private Command<XxParam4> speedControl;
        private ISmuDirectSamplingCommonOperator directSampling;
    }
}
