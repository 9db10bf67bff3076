/*
 * Declares the sweep contracts: the step position, a surrogate told of sweep-mode changes through
 * ActForSweepModeChange, the full sweep setting, and a predicate that produces one. ISweepSetting
 * extends ISweepTiming, so every sweep setting carries a read-only hold time alongside its mode,
 * step counts, interlacing and duplex indexers, total sample count, sample division and gain.
 */
using System;
using Tsi = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Prm = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Ins = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Dta = Agilent.B1500.DataModels;
using bmath = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics.BigMouthMath;
using ssi = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest {
    public interface ISmuSweepModeSurrogate {
        void ActForSweepModeChange();
    }

    public interface IStepSetting {
        Int32 StepCount { get; }
        Int32 StepIndex { get; }
    }

    public interface ISweepSetting : ISweepTiming {
        Ins.SweepMode Mode { get; }

        Int32 StepCount { get; }

        IIndexer Interlacing { get; }

        Int32 InterlacedStepCount { get; }

        Int32 TotalSampleCount { get; }

        Int32 SampleDivision { get; }

        IIndexer Duplex { get; }

        Double Gain { get; }
    }

    public interface ISmuSweepPredicate {
        ISweepSetting PredicateSweepSetting();
    }
}
