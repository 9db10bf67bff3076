/*
 * Keeps one delay, duration, arming event count and arming step count shared by a set of SMU
 * direct-sampling channels, fetched on every call through the enumeration given to Charge. Each
 * interface member locks the caller's context object and forwards to a private helper, so the
 * helpers assume the lock is held. Setters clamp the window against the sampling end, push the
 * value to the channels, then level it to what the enabled channels hold. Sync either arms the
 * channels from the trigger position and applies everything, or unarms them; Index, Address and
 * Unindex track which position was armed.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using System;
using System.Collections.Generic;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class SmuDirectSamplingCommonSetting : AutoMarshalByRefObject, ISmuDirectSamplingCommonOperator, ISmuDirectSamplingCommonSetting
    {
        #region Fields

        /// <summary>
        /// The default delay is -30 µs and the default duration is 30 + 170 = 200 µs; AdjustTiming
        /// reuses these values as margins before the first peak and after the last peak.
        /// </summary>
        private const double defaultLeading = 30e-6; // [s].
        private const double defaultTailing = 170e-6; // [s].

        /// <summary>
        /// Both zeros are sentinels: an arming step count of 0 means arm on every step (shown as
        /// EACH), and an arming event count of 0 means the trigger's last event (shown as LAST).
        /// Clipping raises event counts to at least 1, so the event sentinel is checked before any
        /// clip.
        /// </summary>
        private const int eachStep = 0;
        private const int lastSample = 0;

        /// <summary>
        /// The lock is the caller's context, so this setting serializes with any other code that
        /// locks the same object.
        /// </summary>
        private readonly object sync;
        private readonly ISmuDirectSamplingTiming timing;

        /// <summary>
        /// Replaced by Charge and read afresh on each Enumerate call.
        /// </summary>
        private SmuDirectSamplingEnumeration enumeration;

        /// <summary>
        /// Never null: the constructor and PresetArming fall back to a null trigger operator.
        /// </summary>
        private ISmuDirectSamplingTriggerOperator triggering;

        private IQualifiedDouble delay;
        private IQualifiedDouble duration;
        private int armingEventCount;
        private int armingStepCount;

        /// <summary>
        /// Each pair holds a duplex step index and an interlaced sample index; -1, -1 means nothing
        /// is armed. Sync writes armingIndex, and Index or Address copy it into armedIndex.
        /// </summary>
        private KeyValuePair<int, int> armedIndex;
        private KeyValuePair<int, int> armingIndex;

        private bool autoTiming;

        #endregion

        #region Types

        private delegate void ChannelOperation(ISmuDirectSamplingOperator channel);

        #endregion

        #region Constructors

        public SmuDirectSamplingCommonSetting(object context, ISmuDirectSamplingTiming timing)
        {
            this.sync = Typesafe.ThrowForNull(context);
            this.timing = Typesafe.ThrowForNull(timing);

            this.enumeration = new SmuDirectSamplingEnumeration(EnumerateNoChannel);

            this.triggering = new NullSmuDirectSamplingTriggerOperator();

            this.delay = Qualify(-defaultLeading); // [s].
            this.duration = Qualify(defaultLeading + defaultTailing); // [s].

            this.armingEventCount = lastSample;
            this.armingStepCount = eachStep;

            this.armedIndex = new KeyValuePair<int, int>(-1, -1);
            this.armingIndex = new KeyValuePair<int, int>(-1, -1);

            this.autoTiming = false;
        }

        #endregion

        #region Properties

        IQualifiedDouble ISmuDirectSamplingCommonSetting.Delay
        {
            get { lock (this.sync) return GetDelay(); }
            set { lock (this.sync) SetDelay(value); }
        }

        IQualifiedDouble[] ISmuDirectSamplingCommonSetting.Delays
        {
            get { lock (this.sync) return GetDelays(); }
        }

        IQualifiedDouble ISmuDirectSamplingCommonSetting.Duration
        {
            get { lock (this.sync) return GetDuration(); }
            set { lock (this.sync) SetDuration(value); }
        }

        IQualifiedDouble[] ISmuDirectSamplingCommonSetting.Durations
        {
            get { lock (this.sync) return GetDurations(); }
        }

        IQualifiedDouble ISmuDirectSamplingCommonSetting.ArmingEventCount
        {
            get { lock (this.sync) return GetArmingEventCount(); }
            set { lock (this.sync) SetArmingEventCount(value); }
        }

        IQualifiedDouble[] ISmuDirectSamplingCommonSetting.ArmingEventCounts
        {
            get { lock (this.sync) return GetArmingEventCounts(); }
        }

        IQualifiedDouble ISmuDirectSamplingCommonSetting.ArmingStepCount
        {
            get { lock (this.sync) return GetArmingStepCount(); }
            set { lock (this.sync) SetArmingStepCount(value); }
        }

        IQualifiedDouble[] ISmuDirectSamplingCommonSetting.ArmingStepCounts
        {
            get { lock (this.sync) return GetArmingStepCounts(); }
        }

        bool ISmuDirectSamplingCommonSetting.AutoTiming
        {
            get { lock (this.sync) return this.autoTiming; }
            set { lock (this.sync) this.autoTiming = value; }
        }

        /// <summary>
        /// With the sweep trigger operator, an explicit event count is re-clipped to the new range,
        /// so 8 becomes 5 when there are 5 interlaced steps. LAST is kept, because clipping would
        /// turn 0 into 1. The step count is not re-clipped here.
        /// </summary>
        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.PresetArming(ISmuDirectSamplingTriggerOperator triggering)
        {
            lock (this.sync)
            {
                this.triggering = triggering == null ? new NullSmuDirectSamplingTriggerOperator() : triggering;
                this.armingEventCount = this.armingEventCount == lastSample ? lastSample : this.triggering.ClipArmingEventCount(this.armingEventCount);
                return this;
            }
        }

        /// <summary>
        /// A null enumeration becomes one that yields no channels, which makes Sync return without
        /// changing anything.
        /// </summary>
        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Charge(SmuDirectSamplingEnumeration enumeration)
        {
            lock (this.sync)
            {
                this.enumeration = enumeration == null ? new SmuDirectSamplingEnumeration(EnumerateNoChannel) : enumeration;
                return this;
            }
        }

        #endregion

        #region Methods

        void ISmuDirectSamplingCommonSetting.AdjustTiming()
        {
            lock (this.sync) AdjustTiming(true);
        }

        /// <summary>
        /// The return value is captured before the finally block advances armedIndex to
        /// armingIndex. Two calls in a row after Sync, with no Index call between them, therefore
        /// return the older pair first and then the pair that Sync recorded.
        /// </summary>
        KeyValuePair<int, int> ISmuDirectSamplingCommonSetting.Address()
        {
            lock (this.sync) { try { return this.armedIndex; } finally { this.armedIndex = this.armingIndex; } }
        }

        void ISmuDirectSamplingCommonSetting.ClaimFeatureLicense() { }

        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Suspend()
        {
            lock (this.sync) SuspendOperation();
            return this;
        }

        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Resume()
        {
            lock (this.sync) ResumeOperation();
            return this;
        }

        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Sync()
        {
            lock (this.sync)
            {
                var channels = Enumerate();

                // With no channels, the arming index and the shared settings stay as they were.
                if (channels.Count == 0) return this;

                // Arms only when the step test and the event-count test both pass; otherwise every
                // channel gets an event count of 0.
                if (TestArming())
                {
                    // The event count is 1-based, hence the -1: with 5 interlaced steps, LAST
                    // looks up interlaced index 4.
                    this.armingIndex = new KeyValuePair<int, int>(this.triggering.DuplexStepIndex, this.triggering.GetInterlacedIndex(ActualArmingEventCount - 1));

                    // Timing is adjusted before Apply so the channels receive the peak-based
                    // window; Level then raises the shared values to what the enabled channels
                    // ended with.
                    AdjustTiming(this.autoTiming);

                    Apply(channels);
                    Level(channels);
                }
                else
                {
                    Unarm(channels);
                }

                return this;
            }
        }

        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Index()
        {
            lock (this.sync) { this.armedIndex = this.armingIndex; return this; }
        }

        ISmuDirectSamplingCommonOperator ISmuDirectSamplingCommonOperator.Unindex()
        {
            lock (this.sync)
            {
                this.armedIndex = new KeyValuePair<int, int>(-1, -1);
                this.armingIndex = new KeyValuePair<int, int>(-1, -1);
                return this;
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Stored count in which 0 means LAST; any other value is clipped by the trigger operator
        /// on assignment.
        /// </summary>
        int ArmingEventCountSetting
        {
            get
            {
                return this.armingEventCount;
            }
            set
            {
                this.armingEventCount = value == lastSample ? lastSample : this.triggering.ClipArmingEventCount(value);
            }
        }

        /// <summary>
        /// This is the count sent to channels and tested. LAST resolves to the trigger's last event
        /// count, which for the sweep trigger operator is the primary interlaced step count, or 1
        /// without a primary channel.
        /// </summary>
        int ActualArmingEventCount
        {
            get
            {
                return this.armingEventCount == lastSample ? this.triggering.GetLastArmingEventCount() : this.armingEventCount;
            }
        }

        int ArmingStepCountSetting
        {
            get
            {
                return this.armingStepCount;
            }
            set
            {
                this.armingStepCount = this.triggering.ClipArmingStepCount(value);
            }
        }

        IQualifiedDouble GetDelay()
        {
            return this.delay;
        }

        void SetDelay(IQualifiedDouble value)
        {
            var limit = this.timing.SamplingEnd;

            // Clamps the start so the window still ends by SamplingEnd. With an end of 1 ms and a
            // duration of 200 µs, a requested delay of 900 µs becomes 800 µs, and it keeps the
            // request's resolution.
            this.delay = value.Value + this.duration.Value > limit.Value ? Qualify(limit.Value - this.duration.Value, value.Resolution) : value;

            var channels = Enumerate();

            ApplyDelay(channels);
            LevelDelay(channels);
        }

        IQualifiedDouble[] GetDelays()
        {
            return CreateTypicalDelays();
        }

        IQualifiedDouble GetDuration()
        {
            return this.duration;
        }

        void SetDuration(IQualifiedDouble value)
        {
            var limit = this.timing.SamplingEnd;

            // Clamped against the current delay in the same way: with a delay of 100 µs and an end
            // of 1 ms, a requested 2 ms becomes 900 µs.
            this.duration = this.delay.Value + value.Value > limit.Value ? Qualify(limit.Value - this.delay.Value, value.Resolution) : value;

            var channels = Enumerate();

            ApplyDuration(channels);
            LevelDuration(channels);

            ApplyDelay(channels); // Adjust delay if necessary.
            LevelDelay(channels); // Adjust delay if necessary.
        }

        IQualifiedDouble[] GetDurations()
        {
            return CreateTypicalDurations();
        }

        IQualifiedDouble GetArmingEventCount()
        {
            return QualifyArmingEventCount(ArmingEventCountSetting);
        }

        void SetArmingEventCount(IQualifiedDouble value)
        {
            // A null value selects LAST; other values are truncated to int and then clipped by the
            // setter.
            ArmingEventCountSetting = value == null ? lastSample : (int)value.Value;

            var channels = Enumerate();

            // Channels receive the resolved count, not the sentinel; leveling afterwards leaves a
            // stored LAST untouched.
            ApplyArmingEventCount(channels);
            LevelArmingEventCount(channels);
        }

        IQualifiedDouble[] GetArmingEventCounts()
        {
            // Clipping int.MaxValue yields the trigger's upper bound. The choices are LAST, 1 and
            // that bound, and the bound is dropped when it is 1: 5 interlaced steps give LAST, 1,
            // 5.
            var clip = this.triggering.ClipArmingEventCount(int.MaxValue);
            return clip == 1 ? new IQualifiedDouble[] { QualifyArmingEventCount(lastSample), new IntegralQualifiedDouble(1) } : new IQualifiedDouble[] { QualifyArmingEventCount(lastSample), new IntegralQualifiedDouble(1), new IntegralQualifiedDouble(clip) };
        }

        IQualifiedDouble GetArmingStepCount()
        {
            return QualifyArmingStepCount(ArmingStepCountSetting);
        }

        void SetArmingStepCount(IQualifiedDouble value)
        {
            // Null selects EACH. Unlike the event count, the step count is not pushed to channels;
            // it only affects TestArmingStepCount.
            ArmingStepCountSetting = value == null ? eachStep : (int)value.Value;
        }

        IQualifiedDouble[] GetArmingStepCounts()
        {
            var clip = this.triggering.ClipArmingStepCount(int.MaxValue);
            // Same scheme as the event counts: EACH, 1, and the clipped upper bound when it is
            // above 1.
            return clip == 1 ? new IQualifiedDouble[] { QualifyArmingStepCount(eachStep), new IntegralQualifiedDouble(1) } : new IQualifiedDouble[] { QualifyArmingStepCount(eachStep), new IntegralQualifiedDouble(1), new IntegralQualifiedDouble(clip) };
        }

        void LevelDelay(IList<ISmuDirectSamplingOperator> channels)
        {
            // Starts at the negated sampling origin, so the leveled delay is the largest
            // enabled-channel delay but never below that floor. With no enabled channel, the
            // stored delay is kept.
            var level = Invert(this.timing.SamplingOrigin);

            if (ForEachEnabled(channels, (channel) => LevelByRhs(ref level, channel.Setting.Delay))) this.delay = level;
        }

        void LevelDuration(IList<ISmuDirectSamplingOperator> channels)
        {
            // A floor of 0 means a negative channel duration cannot lower the result.
            var level = Qualify(0);

            if (ForEachEnabled(channels, (channel) => LevelByRhs(ref level, channel.Setting.Duration))) this.duration = level;
        }

        void LevelArmingEventCount(IList<ISmuDirectSamplingOperator> channels)
        {
            var level = 0;

            // Takes the largest event count among the enabled channels. A stored LAST stays LAST,
            // and an explicit count is replaced by that maximum after clipping.
            if (ForEachEnabled(channels, (channel) => { var operation = channel.Operation; if (level < operation.ArmingEventCount) level = operation.ArmingEventCount; })) ArmingEventCountSetting = ArmingEventCountSetting == lastSample ? lastSample : level;
        }

        void Level(IList<ISmuDirectSamplingOperator> channels)
        {
            var delay = Invert(this.timing.SamplingOrigin);
            var duration = Qualify(0);
            var armingEventCount = lastSample;

            // Does the work of all three Level methods in one pass over the enabled channels.
            if (ForEachEnabled(channels, (channel) => { LevelByRhs(ref delay, channel.Setting.Delay); LevelByRhs(ref duration, channel.Setting.Duration); var operation = channel.Operation; if (armingEventCount < operation.ArmingEventCount) armingEventCount = operation.ArmingEventCount; }))
            {
                this.delay = delay;
                this.duration = duration;
                ArmingEventCountSetting = ArmingEventCountSetting == lastSample ? lastSample : armingEventCount;
            }
        }

        void ApplyDelay(IList<ISmuDirectSamplingOperator> channels)
        {
            // Assigns the delay, reads back what each channel holds and keeps the smallest value.
            // If one channel reports -40 µs for a shared -30 µs, every channel is rewritten with
            // -40 µs. The minimum is written into the stored delay object itself.
            var min = this.delay.Value;

            foreach (var channel in channels)
            {
                channel.Setting.Delay = this.delay;
                if (min > channel.Setting.Delay.Value) { min = channel.Setting.Delay.Value; }
            }

            this.delay.Value = min;
            foreach (var channel in channels) { channel.Setting.Delay = this.delay; }
        }

        void ApplyDuration(IList<ISmuDirectSamplingOperator> channels)
        {
            foreach (var channel in channels) { channel.Setting.Duration = this.duration; }
        }

        void ApplyArmingEventCount(IList<ISmuDirectSamplingOperator> channels)
        {
            // Every channel gets the resolved count, whether it is enabled or not.
            foreach (var channel in channels) { channel.Operation.ArmingEventCount = ActualArmingEventCount; }
        }

        void AdjustTiming(bool adjust)
        {
            // Sync passes the AutoTiming flag, so there timing changes only when the flag is set;
            // the interface member always adjusts.
            if (!adjust) return;

            // Peaks from 100 µs to 400 µs give a delay of 70 µs and a duration of 400 + 170 - 70 =
            // 500 µs, ending 170 µs after the last peak.
            var delay = this.timing.FirstPeakStart;

            SetDelay(Qualify(delay.Value - defaultLeading));

            var duration = this.timing.LastPeakEnd;
            // Uses the delay read back after SetDelay, so the duration accounts for clamping and
            // leveling.
            duration.Value += defaultTailing - GetDelay().Value;

            SetDuration(duration);
        }

        void Apply(IList<ISmuDirectSamplingOperator> channels)
        {
            foreach (var channel in channels)
            {
                // Every channel, enabled or not, gets the sampling origin, the resolved event
                // count and the shared window, with the duration set before the delay.
                channel.Operation.TimeOrigin = this.timing.SamplingOrigin.Value;
                channel.Operation.ArmingEventCount = ActualArmingEventCount;
                var setting = channel.Setting;
                setting.Duration = this.duration;
                setting.Delay = this.delay;
            }
        }

        bool TestArming()
        {
            return TestArmingStepCount() && TestArmingEventCount();
        }

        bool TestArmingEventCount()
        {
            return this.triggering.TestArmingEventCount(ActualArmingEventCount);
        }

        bool TestArmingStepCount()
        {
            var count = ArmingStepCountSetting;

            // EACH arms on every step. Otherwise the count is a 1-based step number, so a count of
            // 3 arms only when StepIndex is 2.
            return count == eachStep || this.triggering.StepIndex + 1 == ArmingStepCountSetting;
        }

        void Unarm(IList<ISmuDirectSamplingOperator> channels)
        {
            foreach (var channel in channels) { channel.Operation.ArmingEventCount = 0; }
        }

        static IQualifiedDouble Qualify(double value)
        {
            return new FullScaleQualifiedDouble(value);
        }

        static IQualifiedDouble Qualify(double value, double resolution)
        {
            return new QualifiedDouble(value, int.MaxValue, resolution, new ValidValidityQualifier());
        }

        /// <summary>
        /// Negates the given object in place and returns that same object.
        /// </summary>
        static IQualifiedDouble Invert(IQualifiedDouble value)
        {
            value.Value *= -1;
            return value;
        }

        static IQualifiedDouble NaN()
        {
            return new FullScaleQualifiedDouble(double.NaN);
        }

        /// <summary>
        /// Wraps the sentinel 0 in an alias so it displays as LAST; all other counts are plain
        /// integers.
        /// </summary>
        static IQualifiedDouble QualifyArmingEventCount(int value)
        {
            switch (value)
            {
            case lastSample: return new IntegralQualifiedDoubleWithAlias(value, "LAST");
            default: return new IntegralQualifiedDouble(value);
            }
        }

        static IQualifiedDouble QualifyArmingStepCount(int value)
        {
            switch (value)
            {
            case eachStep: return new IntegralQualifiedDoubleWithAlias(value, "EACH");
            default: return new IntegralQualifiedDouble(value);
            }
        }

        static IQualifiedDouble[] CreateTypicalDelays()
        {
            return new IQualifiedDouble[]
            {
                new FullScaleQualifiedDouble(-10e-6), // [s].
                new FullScaleQualifiedDouble(0),
                new FullScaleQualifiedDouble(10e-6),
                new FullScaleQualifiedDouble(20e-6),
                new FullScaleQualifiedDouble(50e-6),
                new FullScaleQualifiedDouble(100e-6),
                new FullScaleQualifiedDouble(200e-6),
                new FullScaleQualifiedDouble(500e-6),
            };
        }

        static IQualifiedDouble[] CreateTypicalDurations()
        {
            return new IQualifiedDouble[]
            {
                new FullScaleQualifiedDouble(50e-6), // [s].
                new FullScaleQualifiedDouble(100e-6),
                new FullScaleQualifiedDouble(200e-6),
                new FullScaleQualifiedDouble(500e-6),
                new FullScaleQualifiedDouble(1e-3),
                new FullScaleQualifiedDouble(2e-3),
            };
        }

        bool TestOperability(IList<ISmuDirectSamplingOperator> channels)
        {
            for (int i = 0, n = channels.Count; i < n; i++) { if (channels[i].Operation.Operable) return true; }

            return false;
        }

        /// <summary>
        /// Replaces lhs with rhs when rhs is larger, so repeated calls leave the maximum.
        /// </summary>
        bool LevelByRhs(ref IQualifiedDouble lhs, IQualifiedDouble rhs)
        {
            if (lhs.Value < rhs.Value) { lhs = rhs; return true; }

            return false;
        }

        IList<ISmuDirectSamplingOperator> Enumerate()
        {
            // Builds a fresh list of operators from the name-operator pairs, in the same order,
            // dropping the names.
            var pairs = this.enumeration();
            var channels = new List<ISmuDirectSamplingOperator>(pairs.Count);

            for (int i = 0, n = pairs.Count; i < n; i++) { channels.Add(pairs[i].Value); }

            return channels;
        }

        static bool ForEachEnabled(IList<ISmuDirectSamplingOperator> channels, ChannelOperation operation)
        {
            int count = 0;

            foreach (var channel in channels) { if (channel.Enabled) { operation(channel); count++; } }

            // True when at least one channel was enabled; the Level methods use this to keep their
            // stored value when none is enabled.
            return count > 0;
        }

        void SuspendOperation()
        {
            var channels = Enumerate();

            for (int i = 0, n = channels.Count; i < n; i++) { channels[i].Suspend(); }
        }

        void ResumeOperation()
        {
            var channels = Enumerate();

            for (int i = 0, n = channels.Count; i < n; i++) { channels[i].Resume(); }
        }

        /// <summary>
        /// Fallback enumeration that yields no channels.
        /// </summary>
        static IList<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>> EnumerateNoChannel()
        {
            return new List<KeyValuePair<ISmuDataName, ISmuDirectSamplingOperator>>();
        }

        #endregion
    }
}
