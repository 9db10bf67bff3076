namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Represents an <b>XferEntry</b> for <b>IIvTracerSetting</b>.
    /// </summary>
    public sealed class IvTracerSettingXferEntry : TracerSettingXferEntry
    {
        /// <summary>
        /// Specifies the common entry.
        /// </summary>
        public readonly CommonEntry Common;
        /// <summary>
        /// Specifies the step-common entry.
        /// </summary>
        public readonly StepCommonEntry StepCommon;
        /// <summary>
        /// Specifies the pulse-common entry.
        /// </summary>
        public readonly PulseCommonEntry PulseCommon;
        /// <summary>
        /// Specifies the channel-configuration entry.
        /// </summary>
        public readonly ChannelConfigurationEntry Channel;
        /// <summary>
        /// Specifies the primary-sweep entry.
        /// </summary>
        public readonly PrimarySweepEntry Primary;
        /// <summary>
        /// Specifies the secondary-sweep entry.
        /// </summary>
        public readonly SecondarySweepEntry Secondary;
        /// <summary>
        /// Specifies the bias entry.
        /// </summary>
        public readonly BiasEntry Bias;
        /// <summary>
        /// Specifies the sampling entry.
        /// </summary>
        public readonly SamplingEntry Sampling;
        /// <summary>
        /// Specifies the arithmetics entry.
        /// </summary>
        public readonly ArithmeticsEntry Arithmetics;

        /// <summary>
        /// Initializes a new instance of the IvTracerSettingXferEntry with its ID.
        /// </summary>
        public IvTracerSettingXferEntry()
            : base("IvTracerSetting")
        {
            // Each child entry is created here with a fixed ID string, and a maintainer should
            // treat these strings as the names under which each setting is transferred. Renaming
            // one would change the key used for that part of the tree.
            Common = new CommonEntry("Common");
            // StepCommon and PulseCommon are siblings of Common, so step timing and pulse timing
            // sit at the top level rather than under a sweep.
            StepCommon = new StepCommonEntry("StepCommon");
            PulseCommon = new PulseCommonEntry("PulseCommon");
            // The channel entry holds only the assignment entry, so per-channel unit, names, mode
            // and function all live under "Channel/Assignment".
            Channel = new ChannelConfigurationEntry("Channel");
            // Primary and Secondary use different common-entry types. Only the primary common
            // entry carries Mode, Interlacing and Polarity, while the secondary one has just
            // HoldTime and NumberOfSteps.
            Primary = new PrimarySweepEntry("Primary");
            Secondary = new SecondarySweepEntry("Secondary");
            // The bias entry holds both a constant and a pulse channel, so a constant bias and a
            // pulsed bias are described side by side under one "Channel" ID.
            Bias = new BiasEntry("Bias");
            Sampling = new SamplingEntry("Sampling");
            Arithmetics = new ArithmeticsEntry("Arithmetics");
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for channel-configuration.
        /// </summary>
        public sealed class ChannelConfigurationEntry : XferEntry
        {
            /// <summary>
            /// Specifies the channel assignment entry.
            /// </summary>
            public readonly ChannelAssignmentEntry Assignment;

            /// <summary>
            /// Initializes a new instance of the ChannelConfigurationEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public ChannelConfigurationEntry(string id)
                : base(id)
            {
                // "Assignment" is the only child, so this wrapper adds one ID level above the
                // assignment fields.
                Assignment = new ChannelAssignmentEntry("Assignment");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for <see cref="IChannelAssignment" />.
        /// </summary>
        public sealed class ChannelAssignmentEntry : XferEntry
        {
            /// <summary>
            /// Specifies the SMU unit (see smu#) assigned.
            /// </summary>
            public readonly UnitaryXferEntry Unit;
            /// <summary>
            /// Specifies the source/monitor data, such as "V(Q1)", "I(nMOS)", and/or "R(Rfb)".
            /// </summary>
            public readonly UnitaryXferEntry VName;
            /// <summary>
            /// Specifies the source/monitor data, such as "V(Q1)", "I(nMOS)", and/or "R(Rfb)".
            /// </summary>
            public readonly UnitaryXferEntry IName;
            /// <summary>
            /// Specifies the output mode, such as voltage, current, pulsed voltage, and pulsed current.
            /// </summary>
            public readonly UnitaryXferEntry Mode;
            /// <summary>
            /// Specifes the output function, such as voltage source and current source.
            /// </summary>
            public readonly UnitaryXferEntry Function;
            /// <summary>
            /// Specifies options for the channel unit.
            /// </summary>
            public readonly TracerSettingXferEntry.ChannelUnitOptionEntry Options;

            /// <summary>
            /// Initializes a new instance of the ChannelAssignmentEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public ChannelAssignmentEntry(string id)
                : base(id)
            {
                // VName and IName are kept as separate entries, so the voltage data name and the
                // current data name of one channel are transferred independently.
                Unit = new UnitaryXferEntry("Unit");
                VName = new UnitaryXferEntry("VName");
                IName = new UnitaryXferEntry("IName");
                Mode = new UnitaryXferEntry("Mode");
                Function = new UnitaryXferEntry("Function");
                // Options is a nested type of the base class TracerSettingXferEntry, so it is
                // shared with other tracer setting entries rather than defined here.
                Options = new TracerSettingXferEntry.ChannelUnitOptionEntry("Options");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for common settings.
        /// </summary>
        public sealed class CommonEntry : XferEntry
        {
            /// <summary>
            /// Specifies whether to acquire all data or aligned data in sweep-time (or step-time) basis.
            /// </summary>
            public readonly UnitaryXferEntry AcquireAllData;

            /// <summary>
            /// Initializes a new instance of the CommonEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public CommonEntry(string id)
                : base(id)
            {
                // This single flag chooses between acquiring all data and acquiring data aligned
                // on sweep-time or step-time.
                AcquireAllData = new UnitaryXferEntry("AcquireAllData");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for <see cref="IStepSetting" />.
        /// </summary>
        public sealed class StepCommonEntry : XferEntry
        {
            /// <summary>
            /// Specifies the period to complete all sampling measurements.
            /// </summary>
            public readonly UnitaryXferEntry MeasurementTime;
            /// <summary>
            /// Specifies the period to complete each step.
            /// </summary>
            public readonly UnitaryXferEntry StepTime;

            /// <summary>
            /// Initializes a new instance of the StepCommonEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public StepCommonEntry(string id)
                : base(id)
            {
                // MeasurementTime is also an ID of the pulse-common timing entries; the two stay
                // distinct only through their parent ID.
                MeasurementTime = new UnitaryXferEntry("MeasurementTime");
                StepTime = new UnitaryXferEntry("StepTime");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for pulse settings.
        /// </summary>
        public sealed class PulseCommonEntry : XferEntry
        {
            /// <summary>
            /// Specifies the delay time from the beginning of the pulse to starting of sampling measurement.
            /// </summary>
            public readonly UnitaryXferEntry MeasurementDelay;
            /// <summary>
            /// Specifies the period to complete sampling measurement after the delay.
            /// </summary>
            public readonly UnitaryXferEntry MeasurementTime;
            /// <summary>
            /// Specifies the pulse cycle period.
            /// </summary>
            public readonly UnitaryXferEntry PulsePeriod;

            /// <summary>
            /// Initializes a new instance of the PulseCommonEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public PulseCommonEntry(string id)
                : base(id)
            {
                // The three pulse-common entries are created in timing order: delay, then
                // measurement, then period.
                MeasurementDelay = new UnitaryXferEntry("MeasurementDelay");
                MeasurementTime = new UnitaryXferEntry("MeasurementTime");
                PulsePeriod = new UnitaryXferEntry("PulsePeriod");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for channel.
        /// </summary>
        public sealed class PulseChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the DC item value for the pulsed sweep voltage source.
            /// </summary>
            public readonly UnitaryXferEntry PulseBase;
            /// <summary>
            /// Specifies the delay time between the start of the pulsed bias and the start of the pulsed sweep.
            /// </summary>
            public readonly UnitaryXferEntry PulseDelay;
            /// <summary>
            /// Specifies the pulse width for a pulsed sweep voltage source.
            /// </summary>
            public readonly UnitaryXferEntry PulseWidth;

            /// <summary>
            /// Initializes a new instance of the PulseChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public PulseChannelEntry(string id)
                : base(id)
            {
                // Every pulse channel (primary, secondary and bias) gets its own instance of this
                // base, delay and width triple.
                PulseBase = new UnitaryXferEntry("PulseBase");
                PulseDelay = new UnitaryXferEntry("PulseDelay");
                PulseWidth = new UnitaryXferEntry("PulseWidth");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for channel.
        /// </summary>
        public sealed class SweepChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the starting output value.
            /// </summary>
            public readonly UnitaryXferEntry Start;
            /// <summary>
            /// Specifies the end output value.
            /// </summary>
            public readonly UnitaryXferEntry Stop;
            /// <summary>
            /// Specifies the compliance value.
            /// </summary>
            public readonly UnitaryXferEntry Compliance;
            /// <summary>
            /// Specifies the power compliance value.
            /// </summary>
            public readonly UnitaryXferEntry PowerCompliance;
            /// <summary>
            /// Specifies the output-voltage comparison value.
            /// </summary>
            public readonly UnitaryXferEntry OutputVoltageComparison;
            /// <summary>
            /// Specifies the times to limit I/V plots by polarity.
            /// </summary>
            public readonly UnitaryXferEntry LimitationByPolarity;

            /// <summary>
            /// Initializes a new instance of the SweepChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public SweepChannelEntry(string id)
                : base(id)
            {
                // The sweep channel differs from the constant channel by having Start and Stop
                // instead of Source, and by its extra PowerCompliance entry.
                Start = new UnitaryXferEntry("Start");
                Stop = new UnitaryXferEntry("Stop");
                Compliance = new UnitaryXferEntry("Compliance");
                PowerCompliance = new UnitaryXferEntry("PowerCompliance");
                OutputVoltageComparison = new UnitaryXferEntry("OutputVoltageComparison");
                LimitationByPolarity = new UnitaryXferEntry("LimitationByPolarity");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for channel.
        /// </summary>
        public sealed class ConstantChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the output value.
            /// </summary>
            public readonly UnitaryXferEntry Source;
            /// <summary>
            /// Specifies the compliance value.
            /// </summary>
            public readonly UnitaryXferEntry Compliance;
            /// <summary>
            /// Specifies the output-voltage comparison value.
            /// </summary>
            public readonly UnitaryXferEntry OutputVoltageComparison;
            /// <summary>
            /// Specifies the times to limit I/V plots by polarity.
            /// </summary>
            public readonly UnitaryXferEntry LimitationByPolarity;

            /// <summary>
            /// Initializes a new instance of the ConstantChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public ConstantChannelEntry(string id)
                : base(id)
            {
                // The constant channel has no power compliance entry, unlike the sweep channel.
                Source = new UnitaryXferEntry("Source");
                Compliance = new UnitaryXferEntry("Compliance");
                OutputVoltageComparison = new UnitaryXferEntry("OutputVoltageComparison");
                LimitationByPolarity = new UnitaryXferEntry("LimitationByPolarity");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for primary sweep settings.
        /// </summary>
        public sealed class PrimarySweepEntry : XferEntry
        {
            /// <summary>
            /// Specifies the shared entry.
            /// </summary>
            public readonly PrimarySweepCommonEntry Common;
            /// <summary>
            /// Specifies the channel entry.
            /// </summary>
            public readonly PrimarySweepChannelEntry Channel;

            /// <summary>
            /// Initializes a new instance of the PrimarySweepEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public PrimarySweepEntry(string id)
                : base(id)
            {
                // Both the primary and secondary sweep entries reuse the IDs "Common" and
                // "Channel", so a child ID is unique only within its parent.
                Common = new PrimarySweepCommonEntry("Common");
                Channel = new PrimarySweepChannelEntry("Channel");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for primary sweep.
        /// </summary>
        public sealed class PrimarySweepCommonEntry : XferEntry
        {
            /// <summary>
            /// Specifies the bias source hold time.
            /// </summary>
            public readonly UnitaryXferEntry HoldTime;
            /// <summary>
            /// Specifies the sweep mode.
            /// </summary>
            public readonly UnitaryXferEntry Mode;
            /// <summary>
            /// Specifies the number of sweep points.
            /// </summary>
            public readonly UnitaryXferEntry NumberOfSteps;
            /// <summary>
            /// Specifies the boolean value to indicate if interlacing is enabled.
            /// </summary>
            public readonly UnitaryXferEntry Interlacing;
            /// <summary>
            /// Specifies the output mode logic polarity.
            /// </summary>
            public readonly UnitaryXferEntry Polarity;
            /// <summary>
            /// Initializes a new instance of the PrimarySweepCommonEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public PrimarySweepCommonEntry(string id)
                : base(id)
            {
                HoldTime = new UnitaryXferEntry("HoldTime");
                Mode = new UnitaryXferEntry("Mode");
                NumberOfSteps = new UnitaryXferEntry("NumberOfSteps");
                Interlacing = new UnitaryXferEntry("Interlacing");
                Polarity = new UnitaryXferEntry("Polarity");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for primary sweep.
        /// </summary>
        public sealed class PrimarySweepChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the sweep entry.
            /// </summary>
            public readonly SweepChannelEntry Sweep;
            /// <summary>
            /// Specifies the pulse entry.
            /// </summary>
            public readonly PulseChannelEntry Pulse;

            /// <summary>
            /// Initializes a new instance of the PrimarySweepChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public PrimarySweepChannelEntry(string id)
                : base(id)
            {
                // Both sweep and pulse children always exist, and which one applies is decided
                // elsewhere, not by their presence.
                Sweep = new SweepChannelEntry("Sweep");
                Pulse = new PulseChannelEntry("Pulse");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for secondary sweep settings.
        /// </summary>
        public sealed class SecondarySweepEntry : XferEntry
        {
            /// <summary>
            /// Specifies the shared entry.
            /// </summary>
            public readonly SecondarySweepCommonEntry Common;
            /// <summary>
            /// Specifies the channel entry.
            /// </summary>
            public readonly SecondarySweepChannelEntry Channel;

            /// <summary>
            /// Initializes a new instance of the SecondarySweepEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public SecondarySweepEntry(string id)
                : base(id)
            {
                // The secondary sweep entry is built the same way as the primary one, but its
                // common entry has fewer fields.
                Common = new SecondarySweepCommonEntry("Common");
                Channel = new SecondarySweepChannelEntry("Channel");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for secondary sweep.
        /// </summary>
        public sealed class SecondarySweepCommonEntry : XferEntry
        {
            /// <summary>
            /// Specifies the bias source hold time.
            /// </summary>
            public readonly UnitaryXferEntry HoldTime;
            /// <summary>
            /// Specifies the number of sweep points.
            /// </summary>
            public readonly UnitaryXferEntry NumberOfSteps;

            /// <summary>
            /// Initializes a new instance of the SecondarySweepCommonEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public SecondarySweepCommonEntry(string id)
                : base(id)
            {
                // The secondary sweep has no Mode entry of its own.
                HoldTime = new UnitaryXferEntry("HoldTime");
                NumberOfSteps = new UnitaryXferEntry("NumberOfSteps");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for secondary sweep.
        /// </summary>
        public sealed class SecondarySweepChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the sweep entry.
            /// </summary>
            public readonly SweepChannelEntry Sweep;
            /// <summary>
            /// Specifies the pulse entry.
            /// </summary>
            public readonly PulseChannelEntry Pulse;

            /// <summary>
            /// Initializes a new instance of the SecondarySweepChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public SecondarySweepChannelEntry(string id)
                : base(id)
            {
                // This builds the same sweep and pulse pair as the primary sweep channel.
                Sweep = new SweepChannelEntry("Sweep");
                Pulse = new PulseChannelEntry("Pulse");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for constant bias settings.
        /// </summary>
        public sealed class BiasEntry : XferEntry
        {
            /// <summary>
            /// Specifies the channel entry.
            /// </summary>
            public readonly BiasChannelEntry Channel;

            /// <summary>
            /// Initializes a new instance of the BiasEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public BiasEntry(string id)
                : base(id)
            {
                // A single channel entry is created here, so this level carries no settings of its
                // own.
                Channel = new BiasChannelEntry("Channel");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for bias.
        /// </summary>
        public sealed class BiasChannelEntry : XferEntry
        {
            /// <summary>
            /// Specifies the constant entry.
            /// </summary>
            public readonly ConstantChannelEntry Constant;
            /// <summary>
            /// Specifies the pulse entry.
            /// </summary>
            public readonly PulseChannelEntry Pulse;

            /// <summary>
            /// Initializes a new instance of the BiasChannelEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public BiasChannelEntry(string id)
                : base(id)
            {
                // The constant and pulse entries are both always created for a bias channel.
                Constant = new ConstantChannelEntry("Constant");
                Pulse = new PulseChannelEntry("Pulse");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for sampling settings.
        /// </summary>
        public sealed class SamplingEntry : XferEntry
        {
            /// <summary>
            /// Specifies the sampling trait list.
            /// </summary>
            public readonly UnitaryXferEntry Traits;

            /// <summary>
            /// Initializes a new instance of the SamplingEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public SamplingEntry(string id)
                : base(id)
            {
                // All sampling traits travel as one list-valued entry rather than one entry per
                // trait.
                Traits = new UnitaryXferEntry("Traits");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for arithmetics.
        /// </summary>
        public sealed class ArithmeticsEntry : XferEntry
        {
            /// <summary>
            /// Specifies the binomial entry.
            /// </summary>
            public readonly ArithmeticBinomialEntry Binomial;

            /// <summary>
            /// Initializes a new instance of the ArithmeticsEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public ArithmeticsEntry(string id)
                : base(id)
            {
                // Only one binomial entry exists here, so this level describes a single binomial,
                // not a list of them.
                Binomial = new ArithmeticBinomialEntry("Binomial");
            }
        }

        /// <summary>
        /// Represents an <b>XferEntry</b> for an artithmetic binomial.
        /// </summary>
        public sealed class ArithmeticBinomialEntry : XferEntry
        {
            /// <summary>
            /// Specifies the arithmetic expression ID.
            /// </summary>
            public readonly UnitaryXferEntry ID;
            /// <summary>
            /// Specifies the arithmetic target unit.
            /// </summary>
            public readonly UnitaryXferEntry Unit;
            /// <summary>
            /// Specifies the arithmetic operator.
            /// </summary>
            public readonly UnitaryXferEntry Arithmetic;
            /// <summary>
            /// Specifies the left-hand operand.
            /// </summary>
            public readonly UnitaryXferEntry Lhs;
            /// <summary>
            /// Specifies the right-hand operand.
            /// </summary>
            public readonly UnitaryXferEntry Rhs;
            /// <summary>
            /// Specifies the boolean value to indicate if this entry is enabled.
            /// </summary>
            public readonly UnitaryXferEntry Enabled;

            /// <summary>
            /// Initializes a new instance of the ArithmeticBinomialEntry with its Id.
            /// </summary>
            /// <param name="id">The unique Id.</param>
            public ArithmeticBinomialEntry(string id)
                : base(id)
            {
                // Enabled is created alongside the expression fields, so an expression can keep
                // its operands while it is switched off.
                ID = new UnitaryXferEntry("ID");
                Unit = new UnitaryXferEntry("Unit");
                Arithmetic = new UnitaryXferEntry("Arithmetic");
                Lhs = new UnitaryXferEntry("Lhs");
                Rhs = new UnitaryXferEntry("Rhs");
                Enabled = new UnitaryXferEntry("Enabled");
            }
        }
    }
}
