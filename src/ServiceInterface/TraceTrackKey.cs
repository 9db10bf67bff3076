using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// Names the columns of a track (X first, Y second, then the others) and carries whether the
    /// track is shown and shown inverted.
    /// </summary>
    public class TraceTrackKey
    {
        public static readonly TraceTrackKey Empty = new TraceTrackKey(new StringCollection());

        private readonly IList<string> keys;
        private readonly bool exposing;
        private readonly bool inverting;

        public TraceTrackKey(StringCollection names)
        {
            string[] copy = new string[names.Count];
            names.CopyTo(copy, 0);
            this.keys = new ReadOnlyCollection<string>(copy);
        }

        public TraceTrackKey(TraceTrackKey source, bool exposing) : this(source, exposing, source.inverting) { }

        public TraceTrackKey(TraceTrackKey source, bool exposing, bool inverting)
        {
            this.keys = source.keys;
            this.exposing = exposing;
            this.inverting = inverting;
        }

        public IList<string> Keys { get { return this.keys; } }

        public bool Exposing { get { return this.exposing; } }

        public bool Inverting { get { return this.inverting; } }
    }
}
