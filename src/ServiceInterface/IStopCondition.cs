namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A region of the X-Y plane; a trace stops at its first sample inside it.
    /// </summary>
    public interface IStopCondition<TX, TY>
    {
        bool IsNull { get; }

        Range<TX, TY> StopRange { get; set; }

        void Nullify();
    }
}
