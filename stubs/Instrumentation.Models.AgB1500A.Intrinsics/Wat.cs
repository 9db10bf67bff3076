// Stand-in for the instrument layer's Wat command: a wait time. SourceSettlingTime names Source,
// MonitorWaitTimeoutTimer names Monitor.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Wat : AsciiCommand
    {
        public enum Types
        {
            Source = 1,
            Monitor = 2,
            SourceSettlingTime = Source,
            MonitorWaitTimeoutTimer = Monitor
        }

        public Types Type { get; set; }
    }
}
