/*
 * Turns the start, stop and compliance of a voltage-forcing primary sweep into the voltage and
 * current ranges it reports, and builds what fills its voltage and current columns. Subclasses
 * give the values through the abstract getters and the range predicate; the stepping predicate
 * passed to the constructor, read later as stepping, gives the sweep mode and the point count of
 * the current interlaced pass. The first CreateDecoders overload decodes both columns, while the
 * one with a source generates the voltage from the settings.
 */
namespace Agilent.B1500.Test.Methods.TracerTest {
    using System;

    using Agilent.B1500.DataModels;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Functions;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

    /// <summary>
    /// Abstract class for implementing specialized SMU-V sweep settings; the voltage-forcing twin
    /// of <see cref="SmuPrimaryISweepChannelSetting"/>.
    /// </summary>
    public abstract class SmuPrimaryVSweepChannelSetting
        : SmuPrimarySweepChannelSetting {
        /// <summary>
        /// Default.
        /// </summary>
        public class Default {
            public const double Start = 0.0;
            public const double Stop = 0.0;
            public const double Compliance = 0.1E-3;
            public const double PowerCompliance = 0.0E0;
        } // Default

        #region Constructors
        /// <summary>
        /// Each instance built this way gets its own SmuIVDirectSamplerFactory.
        /// </summary>
        protected SmuPrimaryVSweepChannelSetting(
            ISetupContext context,
            Smu smu,
            ISmuSweepPredicate stepping
            ) : base(context, smu, stepping, new SmuIVDirectSamplerFactory()) { }
        protected SmuPrimaryVSweepChannelSetting(SmuPrimaryVSweepChannelSetting x)
            : base(x) { }
        #endregion Constructors

        #region Public methods
        /// <inheritdoc />
        public override void PredicateVRange(ref double minimum, ref double maximum) {
            // The voltage range is chosen by sweep shape, and every bound is a nominal range value
            // from SmuVsRangeNominalValueFinder rather than the raw endpoint.
            var start = GetStartSetting();
            var stop = GetStopSetting();
            // Equal endpoints are one bias point, so both bounds come from a single Find call.
            if (start == stop) {
                InstrumentalSetting.Map(SmuVsRangeNominalValueFinder.Find(Traits, start), ref minimum, ref maximum);
            } else if (stepping.PredicateSweepSetting().Mode is LogSweepMode) {
                // A log sweep cannot cross zero, so the lower end is the smaller-magnitude endpoint.
                var max = InstrumentalSetting.AbsMax(start, stop);
                // For example, start 0.1 and stop 5 give a lower bound of 0.1 and an upper bound
                // of Find(5), with the sign of 5.
                InstrumentalSetting.Map(InstrumentalSetting.AbsMin(start, stop), Math.Sign(max) * SmuVsRangeNominalValueFinder.Find(Traits, max), ref minimum, ref maximum);
            } else if (start * stop >= 0) {
                var max = InstrumentalSetting.AbsMax(start, stop);
                InstrumentalSetting.Map(0.0, Math.Sign(max) * SmuVsRangeNominalValueFinder.Find(Traits, max), ref minimum, ref maximum);
            } else {
                // Ends of opposite sign both take the nominal value of the larger magnitude, each
                // with its own sign: start -1 and stop 5 give -Find(5) and +Find(5).
                var min0 = InstrumentalSetting.AbsMin(start, stop);
                var max0 = InstrumentalSetting.AbsMax(start, stop);
                var max = SmuVsRangeNominalValueFinder.Find(Traits, max0);
                InstrumentalSetting.Map(Math.Sign(min0) * max, Math.Sign(max0) * max, ref minimum, ref maximum);
            }
        }
        /// <inheritdoc />
        public override void PredicateIRange(ref double minimum, ref double maximum) {
            // The I range reported is the nominal range found for the compliance value.
            InstrumentalSetting.Map(SmuIsRangeNominalValueFinder.Find(Traits, GetComplianceSetting()), ref minimum, ref maximum);
        }
        #endregion Public methods

        #region Protected members
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum) {
            return new ChannelDataDecoder[] { CreateImDataDecoder(iDatum), CreateVmDataDecoder(vDatum) };
        }
        protected override ChannelDataDecoder[] CreateDecoders(DatumDescriptor vDatum, DatumDescriptor iDatum, out ChannelDataGenerator source) {
            // The voltage is forced, so it is generated from the settings; only the current is
            // decoded.
            source = CreateVsDataGenerator(vDatum);
            // Only the current is decoded here, since the voltage comes from the generator set
            // just above.
            return new ChannelDataDecoder[] { CreateImDataDecoder(iDatum) };
        }
        ChannelDataGenerator CreateVsDataGenerator(DatumDescriptor vDatum) {
            double start, stop;
            // The range and point count are those of the interlaced pass now running, not of the
            // whole sweep.
            PredicateInterlacedSweepRange(out start, out stop);
            var ss = stepping.PredicateSweepSetting();
            // A pass with fewer than 2 points is a bias at start. For example, 3 points interlaced
            // into 2 passes give StepCount 2, so the first pass has 2 points and the second has 1.
            if (ss.InterlacedStepCount < 2) {
                return new SmuVBiasDataGenerator(vDatum, Traits, CreateRangePredicate(), start);
            }
            // The two flags come from the sweep mode: log spacing, and a double sweep that returns
            // its points forward, then back.
            return new SmuVSweepDataGenerator(
                vDatum,
                Traits,
                CreateRangePredicate(),
                ss.Mode is LogSweepMode,
                ss.Mode is LinearDoubleSweepMode || ss.Mode is LogDoubleSweepMode,
                start,
                stop,
                ss.InterlacedStepCount
                );
        }
        protected abstract double GetStartSetting();
        protected abstract double GetStopSetting();
        protected abstract double GetComplianceSetting();
        /// <summary>
        /// The range predicate is handed to both the bias generator and the sweep generator.
        /// </summary>
        protected abstract ISmuVsRangePredicate CreateRangePredicate();
        #endregion Protected members
    } // SmuPrimaryVSweepChannelSetting
} // Agilent.B1500.Test.Methods.TracerTest
