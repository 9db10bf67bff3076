using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The secondary channel, stepped from start to stop, one value a step; each value offers its
    /// choices beside it.
    /// </summary>
    public interface ISmuSecondarySweepChannelSetting : ISmuDirectSampling
    {
        IDescriptor SweepRange { get; set; }

        IDescriptorSet SweepRanges { get; }

        IQualifiedDouble Start { get; set; }

        IQualifiedDouble[] Starts { get; }

        IQualifiedDouble Stop { get; set; }

        IQualifiedDouble[] Stops { get; }

        IQualifiedDouble Step { get; }

        IDescriptor ComplianceRange { get; set; }

        IDescriptorSet ComplianceRanges { get; }

        IQualifiedDouble Compliance { get; set; }

        IQualifiedDouble[] Compliances { get; }

        IQualifiedDouble PowerCompliance { get; set; }

        IQualifiedDouble[] PowerCompliances { get; }

        IQualifiedDouble OutputVoltageComparison { get; set; }

        IQualifiedDouble[] OutputVoltageComparisons { get; }
    }
}
