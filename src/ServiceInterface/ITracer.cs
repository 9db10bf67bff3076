namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Runs traces; a run that fails returns an empty trace and reports the failure on completion.
    /// </summary>
    public interface ITracer<TX, TY>
    {
        IArithmeticOperationSetting Arithmetics { get; }

        IScopeSetting<TX, TY> ScopeSetting { get; }

        IStopCondition<TX, TY> StopCondition { get; }

        ITraceRecorder Recorder { get; }

        ITraceTracker Tracker { get; }

        ITraceExposure Exposure { get; }

        IRetrievalSetting RetrievalSetting { get; }

        void PresetInfiniteCirculation();

        void PresetFiniteCirculation(int count);

        ITrace<TX, TY> Trace();

        void Abort();

        void Cancel();
    }
}
