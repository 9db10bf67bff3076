namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Where the samples of the current step stand in the whole trace.
    /// </summary>
    public interface IRetrievalSetting
    {
        int SampleCount { get; }

        int SampleDivision { get; }

        int SampleAlignment { get; }

        int SampleIndexGain { get; }

        int SampleIndexOffset { get; }

        int DuplexCount { get; }

        int DuplexIndex { get; }

        int StepCount { get; }

        int StepIndex { get; }

        Range<double, double> Scoping { get; }

        bool Traceable { get; }
    }
}
