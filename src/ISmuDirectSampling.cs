/*
 * Declares the contracts for SMU direct sampling: operators for single channels, a common operator
 * over a set of channels, trigger bookkeeping, timing markers, and a factory that builds a sampler
 * from a setup context and an SMU. The common operator gets its channels through the
 * SmuDirectSamplingEnumeration delegate passed to Charge, so the channel list is produced by
 * calling that delegate. Suspend and Resume on the channel operator, and every method of the
 * common operator, return the operator's own interface type, so calls can be chained.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dta = Agilent.B1500.DataModels;
using Tsi = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Prm = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Ins = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using bmath = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics.BigMouthMath;
using ssi = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest {
    /// <summary>
    /// Range and unit are passed by ref, so an implementation can change both in place for the
    /// caller; the bool result is its answer for the given key.
    /// </summary>
    public delegate bool RangePredicating<TKey, TX, TY>(TKey key, ref Tsi.Range<TX, TY> range, ref Tsi.Sample<Dta.PhysicalUnit, Dta.PhysicalUnit> unit);

    public interface ISmuDirectSamplingOperator : Tsi.ISmuDirectSampling {
        ISmuDirectSamplerOperation Operation { get; }

        ISmuDirectSamplingOperator Suspend();
        ISmuDirectSamplingOperator Resume();
    }

    public interface ISmuDirectSamplingCommonOperator : Tsi.ISmuDirectSamplingCommonSetting {
        ISmuDirectSamplingCommonOperator PresetArming(ISmuDirectSamplingTriggerOperator triggering);

        ISmuDirectSamplingCommonOperator Charge(SmuDirectSamplingEnumeration channels);

        ISmuDirectSamplingCommonOperator Suspend();
        ISmuDirectSamplingCommonOperator Resume();

        ISmuDirectSamplingCommonOperator Sync();

        ISmuDirectSamplingCommonOperator Index();
        ISmuDirectSamplingCommonOperator Unindex();
    }

    /// <summary>
    /// Returns pairs of data name and operator as an IList, so the caller sees them in the order
    /// the delegate yields them.
    /// </summary>
    public delegate IList<KeyValuePair<Tsi.ISmuDataName, ISmuDirectSamplingOperator>> SmuDirectSamplingEnumeration();

    public interface ISmuDirectSamplingTriggerOperator {
        int StepIndex { get; }
        int DuplexStepIndex { get; }

        bool TestArmingEventCount(int value);

        int ClipArmingEventCount(int value);

        int GetLastArmingEventCount();

        int ClipArmingStepCount(int value);

        int GetInterlacedIndex(int value);
    }

    public interface ISmuDirectSamplingTiming {
        Dta.IQualifiedDouble SamplingOrigin { get; }
        Dta.IQualifiedDouble SamplingEnd { get; }

        Dta.IQualifiedDouble ApertureEnd { get; }

        Dta.IQualifiedDouble FirstPeakStart { get; }
        Dta.IQualifiedDouble LastPeakEnd { get; }
    }

    public interface ISmuDirectSamplerFactory { 
        ISmuDirectSampler Create(Prm.ISetupContext context, Prm.Smu unit);
    }

    public interface ISmuDirectSampler : IInstrumentalSetting, Tsi.ISmuDirectSamplerSetting, Tsi.ISmuDirectSamplerBuffer<Double, Double>, ISmuDirectSamplerOperation {
        void Assign(Prm.Smu unit);
    }

    public interface ISmuDirectSamplerOperation  {
        Boolean Operable { get; }

        Boolean Flush();

        Boolean Feed();

        Int32 ArmingEventCount { get; set; }

        Double TimeOrigin { get; set; }
    }
}
