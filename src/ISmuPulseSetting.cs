/*
 * Declares the pulse contracts for SMU channels: a pulse base value with its list of bases, an
 * output setting that adds timing traits and a PulseSet event, peak timing with a minimum period,
 * and a hook that makes timing conform to constraints. ISmuPulseOutputSetting extends
 * ISmuPulseBaseSetting, so every pulse output setting also exposes its pulse bases.
 */
using System;
using Dta = Agilent.B1500.DataModels;
using Prm = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using ssi = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Ins = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest {
    public interface ISmuPulseOutputSetting : ISmuPulseBaseSetting {
        event EventHandler PulseSet;

        Ins.SmuPulseTimingTraits Timing { get; }
    }

    public interface ISmuPulseChannelTiming {
        Dta.IQualifiedDouble PeakStart { get; }
        Dta.IQualifiedDouble PeakEnd { get; }
        Dta.IQualifiedDouble MinPeriod { get; }
    }

    public interface ISmuPulseBaseSetting {
        Dta.IQualifiedDouble PulseBase { get; set; }
        Dta.IQualifiedDouble[] PulseBases { get; }
    }

    public interface ISmuPulseTimingConformable {
        void ConformToConstraints();
    }
}
