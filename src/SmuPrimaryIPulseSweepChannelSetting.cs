namespace Agilent.B1500.Test.Methods.TracerTest {
    using System;
    using System.Collections.Generic;

    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;

    /// <summary>
    /// Specialized setting for SMU I-Pulse Sweep.
    /// </summary>
    /// <remarks>
    /// <para><dl>
    /// <dt>Relation with general-stepping</dt>
    /// <dd>
    /// <dl><dd>This is a specialized setting class which serves multiple sweep setting
    /// surfaces for CommandProducer.<br />
    /// SMU usually has to provide complicated behaviors for the general-stepping cases.
    /// General-stepping multiplies sweep values by multiple gain-factors, so that the requested
    /// range might be off the actual range.
    /// In this case, clip the SMU setting in the range and mark it as modified in the base class.</dd>
    /// </dl>
    /// </dd>
    /// <dt>Value range</dt>
    /// <dd>
    /// <dl><dd>For Pulsed-I, sweep and hold output are specified by separate commands,
    /// so that those two specifications should be adjusted by the setting interface.
    /// Pulsed-I should keep below the power compliance, though, hold-base is adjusted
    /// by the setting-interface. Sweep range will always be set to <c>IAUTO</c>.</dd>
    /// </dl>
    /// </dd>
    /// <dt>Methods to evoke the Cache-flush</dt>
    /// <dd>
    /// <dl><dd>This class prefers to evoke the cache-flush for range change.
    /// On the other hand change in the sweep start and stop value would
    /// not cause the cache-flush, because the it is treatd as a natural range change
    /// which is drastically changed also by the value range.</dd>
    /// </dl>
    /// </dd>
    /// </dl>
    /// </para>
    /// </remarks>
    public class SmuPrimaryIPulseSweepChannelSetting
        : SmuPrimaryISweepChannelSetting, ISmuPulseOutputSetting, ISmuPulseBaseSetting {
        /// <summary>
        /// Default.
        /// </summary>
        public new class Default
            : SmuPrimaryISweepChannelSetting.Default {
            /// <summary>
            /// Default PulseBase
            /// </summary>
            public const double PulseBase = 0.0;
        } // Default

        #region Constructors
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="context">Parent context.</param>
        /// <param name="smu">SMU unit interface.</param>
        /// <param name="stepping">Setting-command producer.</param>
        public SmuPrimaryIPulseSweepChannelSetting(
            ISetupContext context,
            Smu smu,
            ISmuSweepPredicate stepping
            ) : base(context, smu, stepping) {
            mcpwnx = new Command<Mcpwnx>();
            mcpwnx.Buffer.Channel = smu.Channel;
            mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.PulsedSweep; 
            mcpwnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            mcpwnx.Buffer.PulseBase = Default.PulseBase;
            mcpwnx.Buffer.Start = Default.Start;
            mcpwnx.Buffer.Stop = Default.Stop;
            mcpwnx.Buffer.Compliance = Default.Compliance;
            mcpwnx.Buffer.PowerCompliance = Default.PowerCompliance;
            interlaced = new Command<Mcpwnx>(mcpwnx);
            pulseSet = InstrumentalSetting.Fallback;
        }

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="x">Base setting for SMU Primary DC(I-Sweep).</param>
        public SmuPrimaryIPulseSweepChannelSetting(SmuPrimaryISweepChannelSetting x)
            : base(Typesafe.ThrowForNull(x)) {
            mcpwnx = new Command<Mcpwnx>();
            mcpwnx.Buffer.Channel = GetUnit(x).Channel;
            mcpwnx.Buffer.OutputMode = Mcpwnx.OutputModes.PulsedSweep; 
            mcpwnx.Buffer.RangingCode = SmuIsRanging.IsAuto.Code;
            mcpwnx.Buffer.PulseBase = Default.PulseBase;
            mcpwnx.Buffer.Start = Default.Start;
            mcpwnx.Buffer.Stop = Default.Stop;
            mcpwnx.Buffer.Compliance = Default.Compliance;
            mcpwnx.Buffer.PowerCompliance = Default.PowerCompliance;
            interlaced = new Command<Mcpwnx>(mcpwnx);
            pulseSet = InstrumentalSetting.Fallback;
            SmuPrimarySweepChannelSetting.Adopt(this, x);
        }
        #endregion Constructors

        #region Public methods

        #region ISmuPulseBaseSetting
        IQualifiedDouble ISmuPulseBaseSetting.PulseBase {
            get { return GetPulseBase(); }
            set { SetPulseBase(Typesafe.ThrowForNull(value)); }
        }
        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases {
            get { return Traits.GetTypicalIPulseBases(); }
        }
        #endregion ISmuPulseBaseSetting

        /// <summary>
        /// Pulse properties changed.
        /// </summary>
        public event EventHandler PulseSet {
            add { pulseSet += value; }
            remove { pulseSet -= value; }
        }
        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing {
            get { return Traits.GetPulseTimingForIPulsePeak(InstrumentalSetting.AbsMax(StartSetting, StopSetting)).Value; }
        }
        #endregion Public methods

        #region Protected members
        /// <summary>
        /// Gets the value range model.
        /// </summary>
        protected override SmuTraits Traits {
            get {
                return new PulsedSmuTraits(base.Traits);
            }
        }

        /// <summary>
        /// Collects settings.
        /// </summary>
        /// <param name="commands">Destination command list.</param>
        protected override void CollectSetting(List<ICommandCache> commands) {
            base.CollectSetting(commands);
            var ss = stepping.PredicateSweepSetting();
            var interlacing = ss.Interlacing;
            var duplex = ss.Duplex;
            var gain = ss.Gain;
            // Send the plain command when there is only one interlaced and duplex step, or when
            // the command is not cached and the duplex index is zero. In that case the
            // interlaced copy is only rebuilt when its buffer differs from the plain one, so it
            // keeps tracking the latest settings.
            if ((interlacing.Count * duplex.Count) == 1 || !TestDuplexStillness(mcpwnx, duplex)) {
                if (!mcpwnx.BufferEquals(interlaced)) {
                    interlaced = new Command<Mcpwnx>(mcpwnx.ClearCache());
                }
                commands.Add(mcpwnx);
            } else {
                // The first interlaced step scales the whole command by the gain when there is
                // more than one duplex step. Otherwise it reuses the interlaced copy if its buffer
                // still matches, or replaces it with a fresh copy of the plain command.
                if (interlacing.Index == 0) {
                    commands.Add(
                        interlaced = (duplex.Count != 1) ? Magnify(mcpwnx, gain) : !interlaced.BufferEquals(mcpwnx) ?
                        new Command<Mcpwnx>(mcpwnx) : interlaced
                        );
                } else {
                    // Magnify gain
                    var pulseBase = gain * mcpwnx.Buffer.PulseBase;
                    // Later interlaced steps scale start, stop and base by the gain. For example,
                    // a gain of 2 turns a 10 mA stop into 20 mA before range handling.
                    var start = gain * mcpwnx.Buffer.Start;
                    var stop = gain * mcpwnx.Buffer.Stop;
                    // Interlaced range handling
                    PredicateInterlacedRange(ref start, ref stop);
                    // The base is quantized to the range chosen for the larger of start and stop,
                    // while start and stop each use their own range. All three use the scaled
                    // base.
                    interlaced.Buffer.PulseBase = InstrumentalSetting.Qualify(pulseBase, PredicateIsRange(pulseBase, InstrumentalSetting.AbsMax(start, stop)).Resolution).Value;
                    interlaced.Buffer.Start = InstrumentalSetting.Qualify(start, PredicateIsRange(pulseBase, start).Resolution).Value;
                    interlaced.Buffer.Stop = InstrumentalSetting.Qualify(stop, PredicateIsRange(pulseBase, stop).Resolution).Value;
                    commands.Add(interlaced);
                }
            }
        }
        /// <inheritdoc />
        protected override void PredicateInterlacedSweepRange(out double start, out double stop) {
            var ss = stepping.PredicateSweepSetting();
            var gain = ss.Gain;
            // The first interlaced step uses the plainly scaled values. Only later steps pass
            // through the interlaced range handling and quantization, which keeps these values in
            // line with the commands built in CollectSetting.
            start = gain * mcpwnx.Buffer.Start;
            stop = gain * mcpwnx.Buffer.Stop;
            var interlacing = ss.Interlacing;
            if (interlacing.Index > 0) {
                PredicateInterlacedRange(ref start, ref stop);
                var pulseBase = gain * mcpwnx.Buffer.PulseBase;
                start = InstrumentalSetting.Qualify(start, PredicateIsRange(pulseBase, start).Resolution).Value;
                stop = InstrumentalSetting.Qualify(stop, PredicateIsRange(pulseBase, stop).Resolution).Value;
            }
        }
        /// <summary>
        /// Tests still-ness of settings.
        /// </summary>
        protected override bool TestSettingStillness() {
            return TestDuplexStillness(mcpwnx, stepping.PredicateSweepSetting().Duplex);
        }

        /// <summary>
        /// Conforms this setting to the unit.
        /// </summary>
        protected override void ConformToUnit(Smu unit) {
            base.ConformToUnit(unit);
            mcpwnx.Buffer.Channel = unit.Channel;
            // Snapshot of the command before conforming, so PulseSet fires only if something
            // actually changed.
            var x = new Command<Mcpwnx>(mcpwnx);
            // Power compliance is set first because the compliance conforming below is skipped
            // when it is nonzero. Start and stop are clipped before their polarity is arranged,
            // and base and compliance are conformed to the final peaks.
            SetPowerComplianceInRange(PowerComplianceSetting);
            SetComplianceInRange(ComplianceSetting);
            SetStartInRange(StartSetting);
            SetStopInRange(StopSetting);
            // This must run before the base is conformed, because the base sign follows whichever
            // peak it is conformed to last.
            ArrangePulsePeakPolarity();
            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            ConformComplianceToStart();
            ConformComplianceToStop();
            OnPulseSet(x);
        }
        /// <summary>
        /// Gets the order of output in a setting group.
        /// </summary>
        /// <returns>Output order.</returns>
        protected override int GetOutputOrder() {
            return mcpwnx.Buffer.OutputOrder;
        }
        /// <summary>
        /// Sets the order of output in a setting group.
        /// </summary>
        /// <param name="value">New output order to be located to the <c>Mcpwnx</c> command.</param>
        protected override void SetOutputOrder(int value) {
            mcpwnx.Buffer.OutputOrder = value;
        }
        /// <inheritdoc />
        protected override IDescriptor GetSweepRange() {
            return SmuIsRanging.IsAuto;
        }
        /// <inheritdoc />
        protected override void SetSweepRange(IDescriptor value) { } // no effect
        /// <inheritdoc />
        protected override IDescriptorSet GetSweepRanges() {
            return InstrumentalSetting.CreateDescriptorSet(SmuIsRanging.IsAuto.Name);
        }

        /// <inheritdoc />
        protected override IQualifiedDouble GetStart() {
            return InstrumentalSetting.Qualify(StartSetting, PredicateIsRange(PulseBaseSetting, StartSetting).Resolution);
        }
        /// <inheritdoc />
        protected override void SetStart(IQualifiedDouble value) {
            // The same snapshot and conform order as in ConformToUnit, limited to the settings
            // that depend on start.
            var x = new Command<Mcpwnx>(mcpwnx);
            SetStartInRange(value.Value);
            ArrangePulsePeakPolarity();
            ConformPulseBaseToStart();
            ConformComplianceToPulseBase();
            ConformComplianceToStart();
            OnPulseSet(x);
        }
        /// <inheritdoc />
        protected override IQualifiedDouble[] GetStarts() {
            return Traits.GetTypicalIPulsePeaks();
        }

        /// <inheritdoc />
        protected override IQualifiedDouble GetStop() {
            return InstrumentalSetting.Qualify(StopSetting, PredicateIsRange(PulseBaseSetting, StopSetting).Resolution);
        }
        /// <inheritdoc />
        protected override void SetStop(IQualifiedDouble value) {
            var x = new Command<Mcpwnx>(mcpwnx);
            SetStopInRange(value.Value);
            ArrangePulsePeakPolarity();
            ConformPulseBaseToStop();
            ConformComplianceToPulseBase();
            ConformComplianceToStop();
            OnPulseSet(x);
        }
        /// <inheritdoc />
        protected override IQualifiedDouble[] GetStops() {
            return Traits.GetTypicalIPulsePeaks();
        }
        /// <inheritdoc />
        protected override IQualifiedDouble CreateAutoRangingStep() {
            return Traits.CreateAutoRangingPulsedIsValue(0.0);
        }
        /// <inheritdoc />
        protected override IQualifiedDouble CreateSource(int count) {
            // The resolution comes from the range predicted for the current base with a zero peak,
            // so the value returned is count multiples of that resolution.
            var resolution = PredicateIsRange(PulseBaseSetting, 0).Resolution;
            return InstrumentalSetting.Qualify(resolution * count, resolution);
        }

        /// <inheritdoc />
        protected override IDescriptor GetComplianceRange() {
            return SmuVmRanging.VmAuto;
        }
        /// <inheritdoc />
        protected override void SetComplianceRange(IDescriptor value) { } // no effect
        /// <inheritdoc />
        protected override IDescriptorSet GetComplianceRanges() {
            return InstrumentalSetting.CreateDescriptorSet(SmuVmRanging.VmAuto.Name);
        }
        /// <inheritdoc />
        protected override IQualifiedDouble GetCompliance() {
            return Traits.CreateAutoRangingVsValue(ComplianceSetting);
        }
        /// <inheritdoc />
        protected override void SetCompliance(IQualifiedDouble value) {
            var x = new Command<Mcpwnx>(mcpwnx);
            SetComplianceInRange(value.Value);
            // Lowering the compliance can shrink the allowed base and peaks. The peaks are clipped
            // only when power compliance is zero, mirroring ConformComplianceToStart and
            // ConformComplianceToStop.
            ConformPulseBaseToCompliance();
            ConformStartToCompliance();
            ConformStopToCompliance();
            OnPulseSet(x);
        }
        /// <inheritdoc />
        protected override IQualifiedDouble[] GetCompliances() {
            return Traits.GetTypicalPulsedVCompliances();
        }

        /// <inheritdoc />
        protected override IQualifiedDouble GetPowerCompliance() {
            return SetupIntrinsic.CreatePwrCmp(Unit, PowerComplianceSetting);
        }

        /// <inheritdoc />
        protected override void SetPowerCompliance(IQualifiedDouble value) {
            // This path takes no snapshot, so a change to power compliance never raises PulseSet.
            SetPowerComplianceInRange(value.Value);
            ConformComplianceToStart();
            ConformComplianceToStop();
        }
        /// <inheritdoc />
        protected override IQualifiedDouble[] GetPowerCompliances() {
            return Traits.GetTypicalPulsedPowerCompliances();
        }
        /// <summary>
        /// Gets the pulse base setting in double precision value with formal type.
        /// </summary>
        protected IQualifiedDouble GetPulseBase() {
            return InstrumentalSetting.Qualify(PulseBaseSetting, PredicateIsRange(PulseBaseSetting, Math.Max(Math.Abs(StartSetting), Math.Abs(StopSetting))).Resolution);
        }
        /// <summary>
        /// Sets the pulse base setting in double precision value with formal type.
        /// </summary>
        /// <param name="value">Value to be setup.</param>
        protected void SetPulseBase(IQualifiedDouble value) {
            var x = new Command<Mcpwnx>(mcpwnx);
            SetPulseBaseInRange(value.Value);
            ConformPulseBaseToStart();
            ConformPulseBaseToStop();
            ConformComplianceToPulseBase();
            OnPulseSet(x);
        }
        /// <inheritdoc />
        protected override double GetStartSetting() { return StartSetting; }
        /// <inheritdoc />
        protected override double GetStopSetting() { return StopSetting; }
        /// <inheritdoc />
        protected override double GetComplianceSetting() { return ComplianceSetting; }
        /// <inheritdoc />
        protected override ISmuIsRangePredicate CreateRangePredicate() {
            // With no power compliance and a non-log sweep, one range covers base, start and stop.
            // Otherwise the range is predicted per point from the base only.
            return (PowerComplianceSetting == 0 && !(stepping.PredicateSweepSetting().Mode is LogSweepMode)) ?
                new SmuIPulseSweepRangePredicate(Traits, SmuIsRanging.IsAuto, PulseBaseSetting, StartSetting, StopSetting) :
                (ISmuIsRangePredicate)new SmuIPulseSpotRangePredicate(Traits, SmuIsRanging.IsAuto, PulseBaseSetting)
                ;
        }
        #endregion Protected members

        #region Private members
        /// <summary>
        /// Pulse base setting.
        /// </summary>
        double PulseBaseSetting {
            get { return mcpwnx.Buffer.PulseBase; }
            set { mcpwnx.Buffer.PulseBase = value; }
        }
        /// <summary>
        /// Sweep start setting.
        /// </summary>
        double StartSetting {
            get { return mcpwnx.Buffer.Start; }
            set { mcpwnx.Buffer.Start = value; }
        }
        /// <summary>
        /// Sweep stop setting.
        /// </summary>
        double StopSetting {
            get { return mcpwnx.Buffer.Stop; }
            set { mcpwnx.Buffer.Stop = value; }
        }
        /// <summary>
        /// Compliance setting.
        /// </summary>
        double ComplianceSetting {
            get { return mcpwnx.Buffer.Compliance; }
            set { mcpwnx.Buffer.Compliance = value; }
        }
        /// <summary>
        /// PowerCompliance setting.
        /// </summary>
        double PowerComplianceSetting {
            get { return mcpwnx.Buffer.PowerCompliance; }
            set { mcpwnx.Buffer.PowerCompliance = value; }
        }
        /// <summary>
        /// Fires Pulse-set event.
        /// </summary>
        /// <param name="x">Base command buffer.</param>
        void OnPulseSet(Command<Mcpwnx> x) {
            // pulseSet starts as InstrumentalSetting.Fallback and is only modified by += and -=,
            // so it is invoked here without a null check.
            if (!mcpwnx.BufferEquals(x))
                pulseSet(this, EventArgs.Empty);
        }
        /// <summary>
        /// Predicates SMU I/Range corresponding with pulse base and pulse peak.
        /// </summary>
        /// <param name="pulseBase">Pulse base value.</param>
        /// <param name="pulsePeak">Pulse peak value.</param>
        /// <returns>Consistent SMU I/Range.</returns>
        SmuIsRange PredicateIsRange(double pulseBase, double pulsePeak) {
            try {
                // With power compliance or a log sweep, the range follows the given base and peak.
                // Otherwise it follows the largest of the stored base, start and stop, so every
                // point shares one range.
                return (PowerComplianceSetting != 0 || stepping.PredicateSweepSetting().Mode is LogSweepMode) ?
                    Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Math.Max(Math.Abs(pulseBase), Math.Abs(pulsePeak))) :
                    Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Math.Max(Math.Abs(PulseBaseSetting), Math.Max(Math.Abs(StartSetting), Math.Abs(StopSetting))))
                    ;
            } catch { // exceeds the range maximum.
                // When the magnitude exceeds every range, fall back to the range of the largest
                // peak allowed at zero voltage compliance.
                return Traits.GetPulsedIsRange(SmuIsRanging.IsAuto, Traits.GetMaxIPulsePeakForVCompliance(0.0));
            }
        }
        /// <summary>
        /// Setup the new value for the pulse base I.
        /// </summary>
        /// <remarks>
        /// This method may adjust the setting value into the current range.
        /// </remarks>
        /// <param name="value">New value to be set.</param>
        void SetPulseBaseInRange(double value) {
            PulseBaseSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulseBaseForVCompliance(0.0));
            // Quantizing uses the range of the larger peak, the same rule GetPulseBase uses, so
            // reading back yields the stored value.
            PulseBaseSetting = InstrumentalSetting.Qualify(PulseBaseSetting, PredicateIsRange(PulseBaseSetting, Math.Max(Math.Abs(StartSetting), Math.Abs(StopSetting))).Resolution).Value;
        }
        /// <summary>
        /// Conforms pulse base to the pulse peak.
        /// </summary>
        /// <param name="pulsePeak">Pulse peak to be comformed.</param>
        void ConformPulseBaseTo(double pulsePeak) {
            // A negative product means opposite signs. For example, a base of 1 mA with a peak of
            // -5 mA becomes -1 mA, so the base always shares the polarity of the peak.
            PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForIPulsePeak(pulsePeak));
            if (PulseBaseSetting * pulsePeak < 0.0)
                PulseBaseSetting *= -1.0; // Sign flip
        }
        /// <summary>
        /// Conforms compliance to the pulse peak.
        /// </summary>
        /// <param name="pulsePeak">Pulse peak to be comformed.</param>
        void ConformComplianceTo(double pulsePeak) {
            ComplianceSetting = InstrumentalSetting.AbsClip(ComplianceSetting, Traits.GetMaxVComplianceForIPulsePeak(pulsePeak));
        }
        /// <summary>
        /// Setup the new value for the Start I.
        /// </summary>
        /// <remarks>
        /// This method may adjust the setting value into the current range.
        /// </remarks>
        /// <param name="value">New value to be set.</param>
        void SetStartInRange(double value) {
            // Clip first so that the range lookup sees an attainable value, then round to that
            // range's resolution.
            StartSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulsePeakForVCompliance(0.0));
            StartSetting = InstrumentalSetting.Qualify(StartSetting, PredicateIsRange(PulseBaseSetting, StartSetting).Resolution).Value;
        }
        /// <summary>
        /// Conforms pulse base to the start value.
        /// </summary>
        void ConformPulseBaseToStart() {
            ConformPulseBaseTo(StartSetting);
        }
        /// <summary>
        /// Conforms compliance to the start value.
        /// </summary>
        void ConformComplianceToStart() {
            // With a power compliance set, the voltage limit is left alone and the current is
            // limited by power instead.
            if (PowerComplianceSetting == 0.0)
                ConformComplianceTo(StartSetting);
        }
        /// <summary>
        /// Setup the new value for the Stop I.
        /// </summary>
        /// <remarks>
        /// This method may adjust the setting value into the current range.
        /// </remarks>
        /// <param name="value">New value to be set.</param>
        void SetStopInRange(double value) {
            StopSetting = InstrumentalSetting.AbsClip(value, Traits.GetMaxIPulsePeakForVCompliance(0.0));
            StopSetting = InstrumentalSetting.Qualify(StopSetting, PredicateIsRange(PulseBaseSetting, StopSetting).Resolution).Value;
        }
        /// <summary>
        /// Conforms pulse base to the stop value.
        /// </summary>
        void ConformPulseBaseToStop() {
            ConformPulseBaseTo(StopSetting);
        }
        /// <summary>
        /// Conforms the compliance value to the stop value.
        /// </summary>
        void ConformComplianceToStop() {
            if (PowerComplianceSetting == 0.0)
                ConformComplianceTo(StopSetting);
        }
        /// <summary>
        /// Conforms the compliance to the pulse base.
        /// </summary>
        void ConformComplianceToPulseBase() {
            ComplianceSetting = InstrumentalSetting.AbsClip(
                ComplianceSetting,
                Traits.GetMaxVComplianceForIPulseBase(PulseBaseSetting)
                );
        }
        /// <summary>
        /// Setup the new value for the compliance V.
        /// </summary>
        /// <remarks>
        /// This method may adjust the setting value into the current range.
        /// </remarks>
        /// <param name="value">New value to be set.</param>
        void SetComplianceInRange(double value) {
            // The value is bounded by both the base limit and the peak limit at zero current, so
            // it fits whichever limit is tighter.
            ComplianceSetting = InstrumentalSetting.AbsClip(
                InstrumentalSetting.AbsClip(value, Traits.GetMaxVComplianceForIPulseBase(0.0)),
                Traits.GetMaxVComplianceForIPulsePeak(0.0)
                );
        }
        /// <summary>
        /// Conforms pulse base to the compliance.
        /// </summary>
        void ConformPulseBaseToCompliance() {
            PulseBaseSetting = InstrumentalSetting.AbsClip(PulseBaseSetting, Traits.GetMaxIPulseBaseForVCompliance(ComplianceSetting));
        }
        /// <summary>
        /// Conforms the start value to the compliance.
        /// </summary>
        void ConformStartToCompliance() {
            if (PowerComplianceSetting == 0.0)
                StartSetting = InstrumentalSetting.AbsClip(StartSetting, Traits.GetMaxIPulsePeakForVCompliance(ComplianceSetting));
        }
        /// <summary>
        /// Conforms the stop value to the compliance.
        /// </summary>
        void ConformStopToCompliance() {
            if (PowerComplianceSetting == 0.0)
                StopSetting = InstrumentalSetting.AbsClip(StopSetting, Traits.GetMaxIPulsePeakForVCompliance(ComplianceSetting));
        }
        /// <summary>
        /// Setup the new value for the power compliance.
        /// </summary>
        /// <remarks>
        /// This method may adjust the setting value into the current range.
        /// </remarks>
        /// <param name="value">New value to be set.</param>
        void SetPowerComplianceInRange(double value) {
            // Negative inputs are taken by magnitude. When the traits forbid power compliance, the
            // result is always 0, which enables the peak-based voltage clipping.
            PowerComplianceSetting = InstrumentalSetting.Clip(Math.Abs(value), 0.0, Traits.PowerComplianceApplicable ? Traits.MaxPulsedPower : 0.0);
        }
        /// <summary>
        /// Arranges sweep start and stop values for pulsed-I operation.
        /// </summary>
        /// <remarks>
        /// When start and stop have opposite polarities, the one with the smaller
        /// magnitude is set to zero so that both keep the same polarity.
        /// </remarks>
        void ArrangePulsePeakPolarity() {
            // A zero at either end counts as consistent. For opposite signs, the end with the
            // smaller magnitude becomes zero, so -2 mA to 5 mA becomes 0 to 5 mA, and on equal
            // magnitudes stop is zeroed.
            if (StartSetting * StopSetting >= 0.0) // consistent polarity
                return;
            if (Math.Abs(StartSetting) < Math.Abs(StopSetting))
                StartSetting = 0.0;
            else
                StopSetting = 0.0;
        }
        /// <summary>
        /// Tests duplex stillness.
        /// </summary>
        /// <param name="mcpwnx">MCPWNX command cache in base setting.</param>
        /// <param name="duplex">Duplex indexer of the sweep-setting.</param>
        /// <returns><c>True</c> when the MCPWNX command is cached or the duplex index is not zero.</returns>
        static bool TestDuplexStillness(Command<Mcpwnx> mcpwnx, IIndexer duplex) {
            return mcpwnx.Cached || duplex.Index != 0;
        }
        /// <summary>
        /// Magnifies the stimulus with the gain factor.
        /// </summary>
        static Command<Mcpwnx> Magnify(Command<Mcpwnx> mcpwnx, double gain) {
            // This works on a copy, so the stored settings keep their unscaled values.
            var x = new Command<Mcpwnx>(mcpwnx);
            x.Buffer.PulseBase *= gain;
            x.Buffer.Start *= gain;
            x.Buffer.Stop *= gain;
            return x;
        }

        /// <summary>
        /// MCPWNX command cache.
        /// </summary>
        Command<Mcpwnx> mcpwnx;
        /// <summary>
        /// Interlaced MCPWNX command cache.
        /// </summary>
        Command<Mcpwnx> interlaced;
        /// <summary>
        /// Pulse properties changed event dispatcher.
        /// </summary>
        EventHandler pulseSet;
        #endregion Private members
    } // SmuPrimaryIPulseSweepChannelSetting
} // Agilent.B1500.Test.Methods.TracerTest
