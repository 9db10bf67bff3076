/*
 * Keeps a bounded history of traces, each stored as a key paired with a jagged array of samples,
 * with every public member guarded by one lock object. New tracks go in at InsertionIndex, the
 * head by default, and ResizeTracks drops entries at RemovalIndex, the tail, whenever the count
 * exceeds the depth, so by default the newest tracks survive. Merge moves all tracks of another
 * tracker into this one and empties it. TraceExposure keeps the same history starting at its full
 * depth of ten, and rewrites a track's key to change its exposing or inverting flag.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System;
    using System.Collections.Generic;
    using InterOpModel = Agilent.B1500.InterOpModels;
    using TMSI = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
    using XDM = Agilent.B1500.DataModels;

    public class TraceTracker : InterOpModel.AutoMarshalByRefObject, TMSI.ITraceTracker
    {
        /// <summary>
        /// Depth value clamped into 1..maximum, where maximum is itself at least 1. Example: new
        /// TrackingDepth(0, 5) gives maximum 1 and value 1; new TrackingDepth(10, 0) gives value 1.
        /// </summary>
        protected struct TrackingDepth
        {
            private readonly int maximum;
            private int value;

            public TrackingDepth(int maximum, int value)
                : this()
            {
                // Maximum is assigned first because the clip on the next line reads the already
                // raised value.
                this.maximum = Math.Max(1, maximum);
                this.value = Clip(this.maximum, value);
            }

            public int Maximum { get { return maximum; } }

            /// <summary>
            /// The setter clamps too: with maximum 10, assigning 25 stores 10 and assigning -3
            /// stores 1.
            /// </summary>
            public int Value { get { return value; } set { this.value = Clip(maximum, value); } }

            /// <summary>
            /// Compares only the maxima, never the current values.
            /// </summary>
            public bool DeeperThan(TrackingDepth x)
            {
                return maximum > x.maximum;
            }

            private static int Clip(int maximum, int value)
            {
                return Math.Max(1, Math.Min(value, maximum));
            }
        }

        protected readonly object sync;
        /// <summary>
        /// A mutable struct in a non-readonly field, so depth.Value = value in Depth changes the
        /// stored struct; through a readonly field it would change only a temporary copy.
        /// </summary>
        protected TrackingDepth depth;
        /// <summary>
        /// Newest first by default; each entry holds one sample array per trace index.
        /// </summary>
        protected readonly List<KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>> tracks;

        /// <summary>
        /// Room for up to ten tracks, but only one is kept until Depth is raised.
        /// </summary>
        public TraceTracker() : this(new TrackingDepth(10, 1)) { }

        public TraceTracker(int maxDepth, int depth) : this(new TrackingDepth(maxDepth, depth)) { }

        protected TraceTracker(TrackingDepth depth)
        {
            this.sync = new object();
            this.depth = depth;
            // Sets only the initial capacity; the list still grows past it for the moment between
            // an insert and ResizeTracks.
            this.tracks = new List<KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>>(this.depth.Value);
        }

        #region ITraceTracker Members

        public int Depth
        {
            get
            {
                lock (sync)
                    return depth.Value;
            }

            set
            {
                lock (sync)
                {
                    // The value is clamped first, then lowering the depth trims the excess tracks
                    // at RemovalIndex at once.
                    depth.Value = value;
                    ResizeTracks();
                }
            }
        }

        public int Count
        {
            get
            {
                lock (sync)
                    return tracks.Count;
            }
        }

        public IList<TMSI.TraceTrackKey> GetKeys()
        {
            lock (sync)
            {
                IList<TMSI.TraceTrackKey> cc = new List<TMSI.TraceTrackKey>();
                for (int i = 0; i < tracks.Count; ++i)
                    cc.Add(tracks[i].Key);
                return cc;
            }
        }

        /// <summary>
        /// The traces are copied into new arrays here, so adding to or removing from the passed
        /// lists later does not change the stored track.
        /// </summary>
        public void Track(TMSI.TraceTrackKey key, SortedList<int, InterlacedList<TMSI.ExtendedSample<XDM.IQualifiedDouble>>> traces)
        {
            lock (sync)
                TrackTraces(key, Typesafe.ThrowForNull(traces));
        }

        /// <summary>
        /// Stores the given arrays as they are, without copying, and trims to the depth like the
        /// other overload.
        /// </summary>
        public void Track(KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> track)
        {
            lock (sync)
            {
                tracks.Insert(InsertionIndex, track);
                ResizeTracks();
            }
        }

        public KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> RecallAt(int index)
        {
            // When Typesafe.Indexiable rejects the index, this returns an empty track instead of
            // throwing.
            lock (sync)
                return Typesafe.Indexiable(index, tracks) ? tracks[index] : CreateEmptyTrack();
        }

        public void RemoveAt(int index)
        {
            // An index that Typesafe.Indexiable rejects is ignored.
            lock (sync)
                if (Typesafe.Indexiable(index, tracks))
                    tracks.RemoveAt(index);
        }

        public void RemoveAll()
        {
            lock (sync)
                tracks.Clear();
        }

        // Merge
        public void Merge(TraceTracker mergee)
        {
            lock (sync)
            {
                // Merging into itself would never end, as each track moved lands in the same list, so
                // it is skipped.
                if (ReferenceEquals(this, mergee))
                    return;

                MergeTracks(Typesafe.ThrowForNull(mergee));
            }
        }

        #endregion

        // Track at the head.
        protected virtual int InsertionIndex { get { return 0; } }

        // Remove at the last.
        protected virtual int RemovalIndex { get { return tracks.Count - 1; } }

        protected void TrackTraces(TMSI.TraceTrackKey key, SortedList<int, InterlacedList<TMSI.ExtendedSample<XDM.IQualifiedDouble>>> traces)
        {
            tracks.Insert(InsertionIndex, CreateTrack(key, traces));
            ResizeTracks();
        }

        protected void TrackTraces(KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> track)
        {
            tracks.Insert(InsertionIndex, track);
            ResizeTracks();
        }

        // Make a merge.
        protected void MergeTracks(TraceTracker mergee)
        {
            // Takes the mergee's depth unless this tracker's maximum is strictly larger; when the
            // maxima are equal, the mergee's current value still replaces this one.
            if (depth.DeeperThan(mergee.depth) == false)
                depth = mergee.depth;

            // Moves this tracker's tracks one by one from its tail to the mergee's head, which
            // keeps their order. Example: this [A,B,C] and mergee [X,Y] become mergee [A,B,C,X,Y].
            while (tracks.Count > 0)
            {
                mergee.tracks.Insert(mergee.InsertionIndex, tracks[RemovalIndex]);
                tracks.RemoveAt(RemovalIndex);
            }

            // Copies the combined list back and empties the mergee; the trim that follows drops
            // entries from the tail, which holds the mergee's oldest tracks.
            tracks.AddRange(mergee.tracks.ToArray());
            mergee.tracks.Clear();
            ResizeTracks();
        }

        protected static KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> CreateTrack(TMSI.TraceTrackKey key, SortedList<int, InterlacedList<TMSI.ExtendedSample<XDM.IQualifiedDouble>>> traces)
        {
            return new KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>(key, CreateArray(traces));
        }

        protected static KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> CreateEmptyTrack()
        {
            // An empty key with zero traces, returned for any index that is rejected.
            return new KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>(TMSI.TraceTrackKey.Empty, new TMSI.ExtendedSample<XDM.IQualifiedDouble>[0][]);
        }

        private void ResizeTracks()
        {
            // Trims at RemovalIndex until Count is no more than the depth. Example: 12 tracks at
            // depth 10 lose the two oldest.
            for (int trimCount = tracks.Count - depth.Value; trimCount > 0; --trimCount)
                tracks.RemoveAt(RemovalIndex);
        }

        private static TMSI.ExtendedSample<XDM.IQualifiedDouble>[][] CreateArray(SortedList<int, InterlacedList<TMSI.ExtendedSample<XDM.IQualifiedDouble>>> traces)
        {
            // One slot for each entry in traces, filled by keys 0 to Count-1. A key missing from
            // that range gives an empty array, and keys outside it are left out. Example: keys 0
            // and 2 give two slots, key 0's samples and an empty array.
            TMSI.ExtendedSample<XDM.IQualifiedDouble>[][] cc = new TMSI.ExtendedSample<XDM.IQualifiedDouble>[traces.Count][];
            for (int i = 0; i < cc.Length; ++i)
            {
                if (!traces.ContainsKey(i))
                {
                    cc[i] = new TMSI.ExtendedSample<XDM.IQualifiedDouble>[0];
                    continue;
                }
                else
                {
                    // Values come out in InterlacedList key order, so each array lists its samples
                    // sorted by their interlaced key.
                    IList<TMSI.ExtendedSample<XDM.IQualifiedDouble>> xs = traces[i].Values;
                    TMSI.ExtendedSample<XDM.IQualifiedDouble>[] av = new TMSI.ExtendedSample<XDM.IQualifiedDouble>[xs.Count];
                    xs.CopyTo(av, 0);
                    cc[i] = av;
                }
            }
            return cc;
        }
    }

    public class TraceExposure : TraceTracker, TMSI.ITraceExposure
    {
        /// <summary>
        /// The maximum and the starting depth are both ten, so up to ten tracks are kept from the
        /// start.
        /// </summary>
        public TraceExposure() : base(new TrackingDepth(10, 10)) { }

        public KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> ExposeAt(int index, bool exposing)
        {
            lock (sync)
                return Typesafe.Indexiable(index, tracks) ? ExposeTrackAt(index, exposing) : CreateEmptyTrack();
        }

        public KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> InvertAt(int index, bool inverting)
        {
            lock (sync)
                return Typesafe.Indexiable(index, tracks) ? InvertTrackAt(index, inverting) : CreateEmptyTrack();
        }

        private KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> ExposeTrackAt(int index, bool exposing)
        {
            KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> oldTrack = tracks[index];
            // KeyValuePair is immutable, so the entry is replaced by a new pair that shares the
            // same sample arrays, with the key rebuilt from the old key and the new exposing flag;
            // the new pair is also returned.
            return tracks[index] = new KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>(
                new TMSI.TraceTrackKey(oldTrack.Key, exposing), oldTrack.Value);

        }

        private KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> InvertTrackAt(int index, bool inverting)
        {
            KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]> oldTrack = tracks[index];
            // Passes the old key's Exposing along with the new inverting flag, and stores and
            // returns the rebuilt pair that shares the old sample arrays.
            return tracks[index] = new KeyValuePair<TMSI.TraceTrackKey, TMSI.ExtendedSample<XDM.IQualifiedDouble>[][]>(
                new TMSI.TraceTrackKey(oldTrack.Key, oldTrack.Key.Exposing, inverting), oldTrack.Value);
        }
    }
}
