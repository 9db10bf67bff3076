/*
 * Declares the settings common to SMU measurements in a tracer test: the auto-sweep-abort flag,
 * the interval, a settable hold time inherited from ISmuMeasurementTiming, and access to the
 * common direct-sampling operator. ISmuOperationRangePredicate works through ref parameters, so
 * callers pass in their current voltage or current minimum and maximum and then read back whatever
 * values the implementation leaves there.
 */
using System;
using Dta = Agilent.B1500.DataModels;
using Prm = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using ssi = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Ins = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using tsi = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest {
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using bmath = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics.BigMouthMath;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    public interface ISmuMeasurementCommonSetting : IInstrumentalSetting, ISmuMeasurementTiming {
        Boolean AutoSweepAborting { get; set; }

        Double Interval { get; }

        ISmuDirectSamplingCommonOperator DirectSampling { get; }

        Boolean TestStillness();

        void PresetAdcSetting();
        void PresetMonitorChannels(Channel[] channels);
    }

    public interface ISmuMeasurementTiming {
        Dta.IQualifiedDouble HoldTime { get; set; }
    }

    public interface ISmuOperationRangePredicate {
        void PredicateVRange(ref Double minimum, ref Double maximum);

        void PredicateIRange(ref Double minimum, ref Double maximum);
    }
}
