using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A channel held at one source value; each value offers its choices beside it.
    /// </summary>
    public interface ISmuBiasChannelSetting : ISmuDirectSampling
    {
        IDescriptor SourceRange { get; set; }

        IDescriptorSet SourceRanges { get; }

        IQualifiedDouble Source { get; set; }

        IQualifiedDouble[] Sources { get; }

        IDescriptor ComplianceRange { get; set; }

        IDescriptorSet ComplianceRanges { get; }

        IQualifiedDouble Compliance { get; set; }

        IQualifiedDouble[] Compliances { get; }

        IQualifiedDouble OutputVoltageComparison { get; set; }

        IQualifiedDouble[] OutputVoltageComparisons { get; }
    }
}
