using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The history of the traces being run: the last track, and the tracks kept while recording,
    /// at most one an interval.
    /// </summary>
    public interface ITraceRecorder : ITraceTracker
    {
        bool Recording { get; set; }

        TimeSpan Interval { get; set; }

        KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> GetLastTrack();
    }
}
