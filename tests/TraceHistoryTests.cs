/*
 * Unit tests for the trace history: the recorder, the tracker, exposure and inversion flags,
 * merging, and transcription to an analysis suite and back. The helpers build keys from names and
 * rows of full-scale qualified doubles. They also build tracks whose traces are keyed 0, 1, ... in
 * the form Record and Track take. A tagged track carries its tag as the first value of every row.
 * Tags reads each stored track back in RecallAt order, and Dump turns a track into text, so the
 * assertions can compare order and content. Every test builds its own instances, so the tests
 * share no state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Threading;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;
using Track = System.Collections.Generic.KeyValuePair<Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.TraceTrackKey, Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ExtendedSample<Agilent.B1500.DataModels.IQualifiedDouble>[][]>;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class TraceHistoryTests
    {
        /// <summary>
        /// Builds a key whose Keys are the given names in order; with no names it is used where the
        /// names do not matter.
        /// </summary>
        private static TraceTrackKey Key(params string[] names)
        {
            StringCollection collection = new StringCollection();
            collection.AddRange(names);
            return new TraceTrackKey(collection);
        }

        /// <summary>
        /// Wraps each value in a FullScaleQualifiedDouble, so the row's first value is what Tag
        /// reads back as X.
        /// </summary>
        private static ExtendedSample<IQualifiedDouble> Row(params double[] values)
        {
            return new ExtendedSample<IQualifiedDouble>(Array.ConvertAll(values, v => (IQualifiedDouble)new FullScaleQualifiedDouble(v)));
        }

        /// <summary>
        /// Traces keyed 0, 1, ... as a tracer hands them to Record/Track.
        /// </summary>
        private static SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> Traces(params ExtendedSample<IQualifiedDouble>[][] traces)
        {
            SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> list = new SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>>();
            for (int i = 0; i < traces.Length; i++)
            {
                InterlacedList<ExtendedSample<IQualifiedDouble>> trace = new InterlacedList<ExtendedSample<IQualifiedDouble>>();
                trace.Arrange(0, 1, traces[i]);
                list.Add(i, trace);
            }
            return list;
        }

        /// <summary>
        /// Two traces of two and one rows whose X values are the tag.
        /// </summary>
        private static SortedList<int, InterlacedList<ExtendedSample<IQualifiedDouble>>> Tagged(double tag)
        {
            return Traces(new[] { Row(tag, 1), Row(tag, 2) }, new[] { Row(tag, 3) });
        }

        /// <summary>
        /// Reads X of the first row of the first trace; for a Tagged track that is the tag.
        /// </summary>
        private static double Tag(Track track) { return track.Value[0][0].X.Value; }

        /// <summary>
        /// Walks indexes 0 to Count - 1 through RecallAt, so the array shows the order the tracker
        /// hands tracks back; recorders are passed here too.
        /// </summary>
        private static double[] Tags(TraceTracker tracker)
        {
            double[] tags = new double[tracker.Count];
            for (int i = 0; i < tags.Length; i++) tags[i] = Tag(tracker.RecallAt(i));
            return tags;
        }

        /// <summary>
        /// Joins the key names with commas, then writes '|' before each trace and each row as its
        /// values with ';' after it. Values use round-trip invariant formatting, so key V1,I1 with
        /// Tagged(5) gives "V1,I1|5 1;5 2;|5 3;".
        /// </summary>
        private static string Dump(Track track)
        {
            StringBuilder text = new StringBuilder(string.Join(",", track.Key.Keys));
            foreach (ExtendedSample<IQualifiedDouble>[] trace in track.Value)
            {
                text.Append('|');
                foreach (ExtendedSample<IQualifiedDouble> row in trace) text.Append(string.Join(" ", Array.ConvertAll(row.Data, v => v.Value.ToString("R", CultureInfo.InvariantCulture)))).Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// With Depth 3, records 1 to 5 leave 3, 4 and 5, oldest at index 0.
        /// </summary>
        [Fact]
        public void TheRecorderKeepsTheLastNRecordsWhileRecordingIsOn()
        {
            TraceRecorder recorder = new TraceTracking().Recorder;
            recorder.Depth = 3;
            for (int tag = 1; tag <= 5; tag++) recorder.Record(Key("V1", "I1"), Tagged(tag));
            Assert.Equal(new[] { 3.0, 4.0, 5.0 }, Tags(recorder));
            Assert.Equal("V1,I1|5 1;5 2;|5 3;", Dump(recorder.RecallAt(2)));

            // With Recording off, Record stores nothing more, yet GetLastTrack still gives the
            // newest track, 6.
            recorder.Recording = false;
            recorder.Record(Key("V1", "I1"), Tagged(6));
            Assert.Equal(new[] { 3.0, 4.0, 5.0 }, Tags(recorder));
            Assert.Equal(6.0, Tag(recorder.GetLastTrack()));

            // Lowering Depth to 1 drops the older tracks and keeps only the newest, 5.
            recorder.Depth = 1;
            Assert.Equal(new[] { 5.0 }, Tags(recorder));
        }

        [Fact]
        public void TheRecorderTracksAtMostOncePerInterval()
        {
            // A negative interval is clamped to zero.
            TraceRecorder recorder = new TraceRecorder();
            recorder.Interval = TimeSpan.FromSeconds(-1);
            Assert.Equal(TimeSpan.Zero, recorder.Interval);

            // After StartTimer, record 1 comes within the first 500 ms and is not kept. Record 2
            // comes after 700 ms and is kept. Record 3 follows at once, inside the next interval,
            // so it is not kept, though it is still the last track.
            recorder.Interval = TimeSpan.FromMilliseconds(500);
            recorder.StartTimer();
            recorder.Record(Key(), Tagged(1));
            Thread.Sleep(700);
            recorder.Record(Key(), Tagged(2));
            recorder.Record(Key(), Tagged(3));
            Assert.Equal(new[] { 2.0 }, Tags(recorder));
            Assert.Equal(3.0, Tag(recorder.GetLastTrack()));
        }

        [Fact]
        public void TheTrackerKeepsTheNewestFirstWithinItsClippedDepth()
        {
            // The tracker starts out keeping one track, so tracking 1 and 2 leaves only 2.
            TraceTracker tracker = new TraceTracking().Tracker;
            tracker.Track(Key(), Tagged(1));
            tracker.Track(Key(), Tagged(2));
            Assert.Equal(new[] { 2.0 }, Tags(tracker));

            // Depth is clipped to 10, and the newest track comes first at index 0.
            tracker.Depth = 50;
            Assert.Equal(10, tracker.Depth);
            tracker.Track(Key(), Tagged(3));
            Assert.Equal(new[] { 3.0, 2.0 }, Tags(tracker));
            // Depth 0 still leaves the newest track, and an index past the end gives a track with
            // the shared Empty key.
            tracker.Depth = 0;
            Assert.Equal(new[] { 3.0 }, Tags(tracker));
            Assert.Same(TraceTrackKey.Empty, tracker.RecallAt(1).Key);
        }

        [Fact]
        public void ExposureAndInversionFlagsAreSetApartOnOneTrack()
        {
            // Index 0 is the newest track (tag 2), so index 1 is tag 1.
            TraceExposure exposure = new TraceTracking().Exposure;
            exposure.Track(Key("V1", "I1"), Tagged(1));
            exposure.Track(Key("V1", "I1"), Tagged(2));

            // ExposeAt sets only Exposing, InvertAt sets only Inverting, and clearing Exposing
            // leaves Inverting as it was.
            Track shown = exposure.ExposeAt(1, true);
            Assert.True(shown.Key.Exposing && !shown.Key.Inverting);
            Assert.True(exposure.InvertAt(1, true).Key.Exposing);
            exposure.ExposeAt(1, false);

            Track stored = exposure.RecallAt(1);
            Assert.False(stored.Key.Exposing);
            Assert.True(stored.Key.Inverting);
            // The flags change only the key; the stored samples of tag 1 are unchanged, and the
            // track at index 0 keeps no flags.
            Assert.Equal("V1,I1|1 1;1 2;|1 3;", Dump(stored));
            Assert.False(exposure.RecallAt(0).Key.Exposing || exposure.RecallAt(0).Key.Inverting);
            // Out-of-range indexes, past the end or negative, give the Empty key and change
            // nothing.
            Assert.Same(TraceTrackKey.Empty, exposure.ExposeAt(2, true).Key);
            Assert.Same(TraceTrackKey.Empty, exposure.InvertAt(-1, true).Key);
        }

        [Fact]
        public void MergingTakesTheMergeesTracksAsOlderOnesAndEmptiesIt()
        {
            // mine keeps 3 and 2 at its depth of 2. After the merge its Depth is 3, so only
            // theirs' newest, 12, fits behind them as an older track, and 11 is dropped. theirs is
            // left empty, and merging a tracker with itself keeps its count.
            TraceTracker mine = new TraceTracker(10, 2), theirs = new TraceTracker(20, 3);
            for (int tag = 1; tag <= 3; tag++) mine.Track(Key(), Tagged(tag));
            theirs.Track(Key(), Tagged(11));
            theirs.Track(Key(), Tagged(12));
            mine.Merge(theirs);
            Assert.Equal(new[] { 3.0, 2.0, 12.0 }, Tags(mine));
            Assert.Equal(3, mine.Depth);
            Assert.Equal(0, theirs.Count);
            mine.Merge(mine);
            Assert.Equal(3, mine.Count);

            // Recorders list oldest first, so the mergee's 11 and 12 come before live's 1. live
            // also takes over saved's Recording flag and Interval.
            TraceRecorder live = new TraceRecorder(), saved = new TraceRecorder();
            live.Record(Key(), Tagged(1));
            saved.Record(Key(), Tagged(11));
            saved.Record(Key(), Tagged(12));
            saved.Recording = false;
            saved.Interval = TimeSpan.FromSeconds(5);
            live.Merge(saved);
            Assert.Equal(new[] { 11.0, 12.0, 1.0 }, Tags(live));
            Assert.False(live.Recording);
            Assert.Equal(TimeSpan.FromSeconds(5), live.Interval);
            Assert.Throws<ArgumentNullException>(() => live.Merge((TraceRecorder)null));
        }

        /// <summary>
        /// Records the traces under key and sets up a scope with names x and y, units V and A, and
        /// an X range of 0 to 2. It transcribes the last track into an analysis suite, then
        /// transcribes the suite's data sink back into a track.
        /// </summary>
        private static Track TranscribeAndRestore(string x, string y, TraceTrackKey key, params ExtendedSample<IQualifiedDouble>[][] traces)
        {
            TraceRecorder recorder = new TraceRecorder();
            recorder.Record(key, Traces(traces));
            ScopeSetting<double, double> scope = new ScopeSetting<double, double>(new SimulatedMainframe());
            scope.Assign(new Sample<IDescriptor, IDescriptor>(new Descriptor(x), new Descriptor(y)));
            scope.Assign(new Sample<PhysicalUnit, PhysicalUnit>(PhysicalUnit.Parse("V"), PhysicalUnit.Parse("A")));
            scope.Assign(new Range<double, double>(new Sample<double, double>(0, -1), new Sample<double, double>(2, 1)));

            Analysis.Methods.AnalysisSuite suite = new TraceTranscriber().Transcribe(scope, recorder.GetLastTrack());
            // The vector list counts a name once, so equal x and y give one entry.
            Assert.Equal(x == y ? 1 : 2, suite.Setup.Vector.List.Count);
            Assert.Equal(PhysicalUnit.Parse("V"), suite.Setup.Vector.Graph.XAxis.Descriptor.Unit);
            Assert.Equal(2.0, suite.Setup.Vector.Graph.XAxis.Descriptor.Range.Maximum.Value);

            TraceTracker tracker = new TraceTracker();
            tracker.Track(new TraceTranscriber().Transcribe(suite, suite.GetDataStream().DataSink));
            return tracker.RecallAt(0);
        }

        [Fact]
        public void ATranscribedTrackIsRestoredWithItsSamplesAndNames()
        {
            // The third column and its name T1 come back beside the scope's two columns.
            Track restored = TranscribeAndRestore("V1", "I1", Key("V1", "I1", "T1"),
                new[] { Row(0, 1e-3, 5), Row(1, 2e-3, 6) }, new[] { Row(0, -1e-3, 7), Row(1, -2e-3, 8) });
            Assert.Equal("V1,I1,T1|0 0.001 5;1 0.002 6;|0 -0.001 7;1 -0.002 8;", Dump(restored));

            // With x and y both V1, both V1 columns survive the round trip, each with its own
            // values.
            restored = TranscribeAndRestore("V1", "V1", Key("V1", "V1", "I1"),
                new[] { Row(0, 0, 1e-3), Row(1, 1, 2e-3) }, new[] { Row(2, 2, 3e-3), Row(3, 3, 4e-3) });
            Assert.Equal("V1,V1,I1|0 0 0.001;1 1 0.002;|2 2 0.003;3 3 0.004;", Dump(restored));
        }
    }
}
