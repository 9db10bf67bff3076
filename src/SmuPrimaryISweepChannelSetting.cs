namespace Agilent.B1500.Test.Methods.TracerTest {
    using System;

    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Functions;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

    /// <summary>
    /// Abstract class for implementing specialized SMU-I setting.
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
    /// <dl><dd>Sweep range of I-Force sweep operation is <c>IAUTO</c>.
    /// Maximum current value is determined by the power compliance.</dd>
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
    public abstract class SmuPrimaryISweepChannelSetting
        : SmuPrimarySweepChannelSetting {
        /// <summary>
        /// Default.
        /// </summary>
        public new class Default {
            /// <summary>
            /// Default Start.
            /// </summary>
            public const double Start = 0.0;
            /// <summary>
            /// Default Stop.
            /// </summary>
            public const double Stop = 0.0;
            /// <summary>
            /// Default Compliance.
            /// </summary>
            public const double Compliance = 1E0;
            /// <summary>
            /// Default power compliance.
            /// </summary>
            public const double PowerCompliance = 0.0E0;
        } // Default

        #region Constructors
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="context">Parent context.</param>
        /// <param name="smu">SMU unit interface.</param>
        /// <param name="stepping">Setting-command producer.</param>
        protected SmuPrimaryISweepChannelSetting(
            ISetupContext context,
            Smu smu,
            ISmuSweepPredicate stepping
            ) : base(context, smu, stepping, new SmuVIDirectSamplerFactory()) { }
        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="x">iPulsed sweep base.</param>
        protected SmuPrimaryISweepChannelSetting(SmuPrimaryISweepChannelSetting x)
            : base(x) { }
        #endregion Constructors

        #region Public methods
        /// <inheritdoc />
        public override void PredicateVRange(ref double minimum, ref double maximum) {
            // The V range reported is the nominal range found for the compliance value.
            InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(Traits, GetComplianceSetting()), ref minimum, ref maximum);
        }
        /// <inheritdoc />
        public override void PredicateIRange(ref double minimum, ref double maximum) {
            var start = GetStartSetting();
            var stop = GetStopSetting();
            // Equal start and stop form a single point, so the range spans from the given bounds
            // to that point's nominal range.
            if (start == stop) {
                InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(Traits, start), ref minimum, ref maximum);
            } else if (stepping.PredicateSweepSetting().Mode is LogSweepMode) {
                // Log-sweep
                var max = InstrumentalSetting.AbsMax(start, stop);
                // A log sweep cannot cross zero, so the lower end is the smaller-magnitude
                // endpoint, not zero.
                InstrumentalSetting.Map(InstrumentalSetting.AbsMin(start, stop), Math.Sign(max) * SmuIsRangeNominalValueFinder.Find(Traits, max), ref minimum, ref maximum);
            } else {
                // Same polarity, or an endpoint at zero, gives a span from zero to the signed
                // nominal range of the larger endpoint. For example, 1 mA to 5 mA maps 0 up to the
                // nominal range found for 5 mA.
                if (start * stop >= 0) { // In case that start and stop have same polarity
                    var max = InstrumentalSetting.AbsMax(start, stop);
                    InstrumentalSetting.Map(0.0, Math.Sign(max) * SmuIsRangeNominalValueFinder.Find(Traits, max), ref minimum, ref maximum);
                } else {
                    // For opposite polarities, both ends take the nominal range of the larger
                    // magnitude, each with its own sign.
                    var min0 = InstrumentalSetting.AbsMin(start, stop);
                    var max0 = InstrumentalSetting.AbsMax(start, stop);
                    var max = SmuIsRangeNominalValueFinder.Find(Traits, max0);
                    InstrumentalSetting.Map(Math.Sign(min0) * max, Math.Sign(max0) * max, ref minimum, ref maximum);
                }
            }
        }
        #endregion Public methods

        #region Protected members
        /// <summary>
        /// Creates decoders.
        /// </summary>
        /// <param name="vDatum">Descriptor for V-Datum.</param>
        /// <param name="iDatum">Descriptor for I-Datum.</param>
        /// <returns>Data decoders.</returns>
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum) {
            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum), CreateImDataDecoder(iDatum) };
        }
        /// <summary>
        /// Creates decoders.
        /// </summary>
        /// <param name="vDatum">Descriptor for V-Datum.</param>
        /// <param name="iDatum">Descriptor for I-Datum.</param>
        /// <param name="source">Data generator for source data.</param>
        /// <returns>Data decoders.</returns>
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source) {
            // The current is forced, so it is generated from the settings rather than decoded.
            // Only the measured voltage is decoded.
            source = CreateIsDataGenerator(iDatum);
            return new ChannelDataDecoder[] { CreateVmDataDecoder(vDatum) };
        }
        /// <summary>
        /// Creates data generator for IS-Sweep.
        /// </summary>
        /// <param name="iDatum">Data descriptor for I-Datum.</param>
        /// <returns>Data generator for the source current.</returns>
        ChannelDataGenerator CreateIsDataGenerator(DatumDescriptor iDatum) {
            double start, stop;
            PredicateInterlacedSweepRange(out start, out stop);
            var sweepSetting = stepping.PredicateSweepSetting();
            // With fewer than two interlaced steps the source is a constant bias at start, and
            // stop is ignored.
            if (sweepSetting.InterlacedStepCount < 2) {
                return new SmuIBiasDataGenerator(iDatum, Traits, CreateRangePredicate(), start);
            } else {
                return new SmuISweepDataGenerator(
                    iDatum,
                    Traits,
                    CreateRangePredicate(),
                    sweepSetting.Mode is LogSweepMode,
                    sweepSetting.Mode is LinearDoubleSweepMode || sweepSetting.Mode is LogDoubleSweepMode,
                    start,
                    stop,
                    sweepSetting.InterlacedStepCount
                    );
            }
        }
        /// <summary>
        /// Gets the sweep start setting.
        /// </summary>
        protected abstract double GetStartSetting();
        /// <summary>
        /// Gets the sweep stop setting.
        /// </summary>
        protected abstract double GetStopSetting();
        /// <summary>
        /// Gets the compliance setting.
        /// </summary>
        protected abstract double GetComplianceSetting();
        /// <summary>
        /// Creates the I/Range predicate.
        /// </summary>
        protected abstract ISmuIsRangePredicate CreateRangePredicate();
        #endregion Proteced members
    } // SmuPrimaryISweepChannelSetting
} // Agilent.B1500.Test.Methods.TracerTest
