/*
 * Stores trace tracks in the base tracker, with every access locked on sync. Each Record call
 * replaces the last track, but the track goes on to TrackTraces only when recording is on and at
 * least Interval has passed on the stopwatch. Both StartTimer and each kept track restart the
 * stopwatch, so Interval throttles how often tracks are kept. Until StartTimer runs, the stopwatch
 * reads zero, so with a positive Interval no track is kept. The overridden indexes aim insertion
 * at the end of tracks and removal at its front. Merge pulls in another recorder's tracks and then
 * adopts its recording flag and interval.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class TraceRecorder : TraceTracker

        , ServiceInterface.ITraceRecorder

    {
        private Boolean recording;
        private TimeSpan interval;

        private Stopwatch timer;


        private KeyValuePair<ServiceInterface.TraceTrackKey, ServiceInterface.ExtendedSample<IQualifiedDouble>[][]> lastTrack;


        public TraceRecorder()

            : base(new TrackingDepth(1000, 100))
        {
            this.recording = true;
            this.interval = TimeSpan.Zero;
            this.timer = new Stopwatch();
            this.lastTrack = TraceTracker.CreateEmptyTrack();
        }

        public Boolean Recording
        {
            get { lock (sync) { return this.recording; } }

            set { lock (sync) { this.recording = value; } }
        }

        public TimeSpan Interval
        {
            get { lock (sync) { return this.interval; } }

            // Negative values are clamped to zero, so -5 s becomes 0 and every Record call passes
            // the time check.
            set { lock (sync) { this.interval = (value < TimeSpan.Zero) ? (TimeSpan.Zero) : (value); } }
        }


        public KeyValuePair<ServiceInterface.TraceTrackKey, ServiceInterface.ExtendedSample<IQualifiedDouble>[][]> GetLastTrack()
        {
            lock (sync) { return this.lastTrack; }
        }

        public void SetLastTrack(KeyValuePair<ServiceInterface.TraceTrackKey, ServiceInterface.ExtendedSample<IQualifiedDouble>[][]> track)
        {
            lock (sync) { this.lastTrack = track; }
        }


        public void StartTimer()
        {
            lock (sync)
            {
                this.timer.Reset();
                this.timer.Start();
            }
        }

        public void StopTimer()
        {
            lock (sync) { this.timer.Stop(); }
        }


        public void Record(ServiceInterface.TraceTrackKey key, SortedList<Int32, InterlacedList<ServiceInterface.ExtendedSample<IQualifiedDouble>>> traces)
        {
            lock (sync)
            {
                // The last track is replaced before the throttle check, so GetLastTrack reflects
                // the newest Record call even when that track is not kept.
                this.lastTrack = CreateTrack(key,

                    Typesafe.ThrowForNull<SortedList<Int32, InterlacedList<ServiceInterface.ExtendedSample<IQualifiedDouble>>>>(traces)
                );

                // For example, with an Interval of 200 ms and 150 ms elapsed, the call returns
                // after storing the track. At 250 ms the timer restarts and the track is kept.
                if (!recording || (timer.Elapsed < interval)) { return; }

                {
                    timer.Reset();
                    timer.Start();

                    TrackTraces(this.lastTrack);
                }
            }
        }

        public void Merge(TraceRecorder mergee)
        {
            lock (sync)
            {
                // Merging into itself would never end, as each track moved lands in the same list,
                // so it is skipped.
                if (ReferenceEquals(this, mergee)) { return; }

                MergeTracks(Typesafe.ThrowForNull<TraceRecorder>(mergee));

                // The settings are copied after the tracks, so this recorder then throttles the
                // way the mergee did.
                this.recording = mergee.recording;
                this.interval = mergee.interval;
            }
        }


        protected override int InsertionIndex
        {
            get { return tracks.Count; }
        }

        protected override int RemovalIndex
        {
            get { return 0; }
        }
    }
}
