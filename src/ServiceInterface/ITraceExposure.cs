using System.Collections.Generic;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Tracks shown beside the running trace, each shown or hidden, inverted or not.
    /// </summary>
    public interface ITraceExposure : ITraceTracker
    {
        KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> ExposeAt(int index, bool exposing);

        KeyValuePair<TraceTrackKey, ExtendedSample<IQualifiedDouble>[][]> InvertAt(int index, bool inverting);
    }
}
