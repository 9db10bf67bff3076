/*
 * Exposes a read-only hold time for sweeps; unlike ISmuMeasurementTiming.HoldTime, it has no
 * setter here.
 */
using Dta = Agilent.B1500.DataModels;
using Prm = Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using ssi = Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Ins = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest {
    public interface ISweepTiming {
        Dta.IQualifiedDouble HoldTime { get; }
    }
}
