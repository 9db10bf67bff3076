using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The timing of direct sampling shared by all channels, and the step it is armed at.
    /// </summary>
    public interface ISmuDirectSamplingCommonSetting
    {
        IQualifiedDouble Delay { get; set; }

        IQualifiedDouble[] Delays { get; }

        IQualifiedDouble Duration { get; set; }

        IQualifiedDouble[] Durations { get; }

        IQualifiedDouble ArmingEventCount { get; set; }

        IQualifiedDouble[] ArmingEventCounts { get; }

        IQualifiedDouble ArmingStepCount { get; set; }

        IQualifiedDouble[] ArmingStepCounts { get; }

        bool AutoTiming { get; set; }

        void AdjustTiming();

        /// <summary>
        /// The step and the interlaced sample that the samples now held were taken at.
        /// </summary>
        KeyValuePair<int, int> Address();

        void ClaimFeatureLicense();
    }
}
