using Dta = Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest {
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    /// <summary>
    /// The measurement common setting of the staircase (stepped) channels: monitoring and the time
    /// of one step.
    /// </summary>
    public interface ISmuStepCommonSetting : ISmuMonitorCommonSetting, ISmuMeasurementCommonSetting {
        Dta.IQualifiedDouble StepTime { get; set; }

        Dta.IQualifiedDouble[] StepTimes { get; }
    }
}
