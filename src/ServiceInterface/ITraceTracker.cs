using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A bounded history of tracks; an index out of range recalls an empty track.
    /// </summary>
    public interface ITraceTracker
    {
        int Depth { get; set; }

        int Count { get; }

        IList<TraceTrackKey> GetKeys();

        void Track(KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> track);

        KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> RecallAt(int index);

        void RemoveAt(int index);

        void RemoveAll();
    }
}
