/*
 * Bundles a recorder, a tracker and an exposure as one read-only set. The parameterless
 * constructor builds new instances, while the other constructor takes existing ones and throws
 * ArgumentNullException if any of them is null.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class TraceTracking
    {
        public readonly TraceRecorder Recorder;


        public readonly TraceTracker Tracker;


        public readonly TraceExposure Exposure;


        public TraceTracking()
        {
            this.Recorder = new TraceRecorder();
            this.Tracker = new TraceTracker();
            this.Exposure = new TraceExposure();
        }

        public TraceTracking(TraceRecorder recorder, TraceTracker tracker, TraceExposure exposure)
        {
            this.Recorder = Typesafe.ThrowForNull<TraceRecorder>(recorder);
            this.Tracker = Typesafe.ThrowForNull<TraceTracker>(tracker);
            this.Exposure = Typesafe.ThrowForNull<TraceExposure>(exposure);
        }
    }
}
