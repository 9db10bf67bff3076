// The simulated instrument: stands in for the mainframe's control-unit IO. It logs every command,
// keeps the source/sweep/monitor/sampling settings written, and on Xe measures through a 1 kOhm
// resistor from each SMU to common. Errors and interlock openings happen only when a test asks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SimulatedControlUnitIO : IControlUnitIO
    {
        /// <summary>
        /// The load each SMU sees: a resistor to common [Ohm].
        /// </summary>
        public const double LoadResistance = 1e3;

        private readonly object sync = new object();
        private readonly List<ICommand> written = new List<ICommand>();
        private readonly Dictionary<string, ICommand> settings = new Dictionary<string, ICommand>();
        private readonly List<int> errors = new List<int>();
        private readonly List<DataBlock> blocks = new List<DataBlock>();
        private bool dataEnded;

        public event EventHandler ErrorOccurred;

        public event EventHandler InterlockOpened;

        /// <summary>
        /// Every command written, in order.
        /// </summary>
        public IList<ICommand> Written { get { return this.written; } }

        public bool ExtendedCommandMode { get; private set; }

        public double InterlockVth { get; private set; }

        /// <summary>
        /// Keeps the last source (Wnx or Mcpwnx) and pulse timing (Mcpnt) of each channel, the last
        /// monitor command (Mm28 pulsed or Mm29 staircase), Mcws, Mcpws and each channel's
        /// Dsmplsetup/Dsmplarm. Xe measures: it drops unread data and queues one row per step
        /// (each monitored channel's V and I), then Nos rows for each armed channel (disarming it).
        /// </summary>
        public void Write(ICommand command)
        {
            lock (this.sync)
            {
                this.written.Add(command);
                string key = Key(command);
                Dsmplflush flush = command as Dsmplflush;
                if (key != null)
                {
                    this.settings[key] = command;
                }
                else if (flush != null)
                {
                    this.blocks.RemoveAll(b => b.Sampled && b.Channels[0] == flush.Channel);
                }
                else if (command is Xe)
                {
                    this.Measure();
                }
            }
        }

        public void EnterExtendedCommandMode() { this.ExtendedCommandMode = true; }

        public void ExitExtendedCommandMode() { this.ExtendedCommandMode = false; }

        /// <summary>
        /// The instrument reports error code: queued for ReadErrors, then ErrorOccurred fires.
        /// </summary>
        public void RaiseError(int code)
        {
            lock (this.sync) { this.errors.Add(code); }
            EventHandler handler = this.ErrorOccurred;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        /// <summary>
        /// The interlock opens with outputs above vth [V]: InterlockOpened fires.
        /// </summary>
        public void OpenInterlock(double vth)
        {
            this.InterlockVth = vth;
            EventHandler handler = this.InterlockOpened;
            if (handler != null) { handler(this, EventArgs.Empty); }
        }

        public void ClearError() { lock (this.sync) { this.errors.Clear(); } }

        public int[] ReadErrors()
        {
            lock (this.sync)
            {
                int[] codes = this.errors.ToArray();
                this.errors.Clear();
                return codes;
            }
        }

        /// <summary>
        /// The simulated mainframe is always online.
        /// </summary>
        public void AssertOnline() { }

        public void ClearBuffer()
        {
            lock (this.sync)
            {
                this.blocks.Clear();
                this.dataEnded = false;
            }
        }

        public void ClearDataEnded() { lock (this.sync) { this.dataEnded = false; } }

        public double[][] ReadRows(ChannelDataDecoder[] columns, int maxRows, int timeoutMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            lock (this.sync)
            {
                while (!this.dataEnded)
                {
                    DataBlock block = this.blocks.Find(b => columns.All(c => Array.IndexOf(b.Channels, c.Channel) >= 0));
                    if (block != null)
                    {
                        return this.Take(block, columns, maxRows);
                    }
                    int left = timeoutMs - (int)watch.ElapsedMilliseconds;
                    if (left <= 0 || !Monitor.Wait(this.sync, left))
                    {
                        break;
                    }
                }
                return new double[0][];
            }
        }

        private static string Key(ICommand command)
        {
            switch (command)
            {
                case Wnx x: return "SRC" + x.Channel;
                case Mcpwnx x: return "SRC" + x.Channel;
                case Mcpnt x: return "MCPNT" + x.Channel;
                case Cmm x: return "CMM" + x.Channel;
                case Dsmplsetup x: return "DSMPLSETUP" + x.Channel;
                case Dsmplarm x: return "DSMPLARM" + x.Channel;
                case Mm28 _: return "MM";
                case Mm29 _: return "MM";
                case Mcws _: return "MCWS";
                case Mcpws _: return "MCPWS";
                default: return null;
            }
        }

        private ICommand Setting(string key)
        {
            ICommand command;
            return this.settings.TryGetValue(key, out command) ? command : null;
        }

        private void Measure()
        {
            ICommand mm = this.Setting("MM");
            bool pulsed = mm is Mm28;
            ChannelCollection monitored = pulsed ? ((Mm28)mm).Channels : mm is Mm29 ? ((Mm29)mm).Channels : null;
            Mcws mcws = this.Setting("MCWS") as Mcws;
            Mcpws mcpws = this.Setting("MCPWS") as Mcpws;
            SweepMode mode = (pulsed ? (mcpws == null ? null : mcpws.Mode) : (mcws == null ? null : mcws.Mode)) ?? SweepMode.LinearSingle;
            Sweep sweep = new Sweep(mode is LogSweepMode, Math.Max(1, pulsed ? (mcpws == null ? 1 : mcpws.NumOfStep) : (mcws == null ? 1 : mcws.NumOfStep)));
            int steps = (mode is LinearDoubleSweepMode || mode is LogDoubleSweepMode) ? 2 * sweep.Count : sweep.Count;

            this.blocks.Clear();
            this.dataEnded = false;
            Channel[] channels = monitored == null ? new Channel[0] : monitored.ToArray();
            if (channels.Length > 0)
            {
                DataBlock main = new DataBlock(channels, false);
                for (int step = 0; step < steps; step++)
                {
                    main.Rows.Add(channels.SelectMany(c => this.Output(c, sweep, step, null)).ToArray());
                }
                this.blocks.Add(main);
            }
            foreach (Dsmplarm arm in this.settings.Values.OfType<Dsmplarm>().ToList())
            {
                this.settings.Remove(Key(arm));
                Dsmplsetup setup = this.Setting("DSMPLSETUP" + arm.Channel) as Dsmplsetup;
                if (arm.EventCount <= 0 || setup == null || setup.Nos <= 0)
                {
                    continue;
                }
                DataBlock sampled = new DataBlock(new[] { arm.Channel }, true);
                int step = Math.Min(arm.EventCount, steps) - 1;
                for (int i = 0; i < setup.Nos; i++)
                {
                    sampled.Rows.Add(this.Output(arm.Channel, sweep, step, setup.Delay + setup.Interval * (i + 1)));
                }
                this.blocks.Add(sampled);
            }
            Monitor.PulseAll(this.sync);
        }

        /// <summary>
        /// {V, I} of channel at step: its forced value (the pulse peak, or at time [s] from the
        /// step's start the base outside the pulse) through the load, held at its compliance (and
        /// power compliance). A channel without a source reads 0.
        /// </summary>
        private double[] Output(Channel channel, Sweep sweep, int step, double? time)
        {
            ICommand source = this.Setting("SRC" + channel);
            Wnx wnx = source as Wnx;
            Mcpwnx mcpwnx = source as Mcpwnx;
            if (wnx == null && mcpwnx == null)
            {
                return new double[2];
            }
            bool voltage = wnx != null ? wnx.OutputMode == Wnx.OutputModes.Voltage : mcpwnx.OutputMode == Mcpwnx.OutputModes.Voltage;
            double start = wnx != null ? wnx.Start : mcpwnx.Start;
            double stop = wnx != null ? wnx.Stop : mcpwnx.Stop;
            double forced = sweep.Sample(start, stop, step);
            if (mcpwnx != null && time.HasValue)
            {
                Mcpnt timing = this.Setting("MCPNT" + channel) as Mcpnt;
                double delay = timing == null ? SmuPulseTimingTraits.VirtualSmu.PulseDelay.DefaultValue : timing.Delay;
                double width = timing == null ? SmuPulseTimingTraits.VirtualSmu.Duration.DefaultValue : timing.Duration;
                forced = (time.Value >= delay && time.Value < delay + width) ? forced : mcpwnx.PulseBase;
            }
            double limit = Math.Abs(wnx != null ? wnx.Compliance : mcpwnx.Compliance);
            double power = wnx != null ? wnx.PowerCompliance : mcpwnx.PowerCompliance;
            if (power > 0 && forced != 0)
            {
                limit = Math.Min(limit, power / Math.Abs(forced));
            }
            // In tracking mode the force side reads the source output value, not the measured one.
            Cmm cmm = this.Setting("CMM" + channel) as Cmm;
            bool tracking = cmm != null && cmm.Mode == Cmm.Modes.Tracking;
            if (voltage)
            {
                double current = Math.Max(-limit, Math.Min(limit, forced / LoadResistance));
                return new[] { tracking ? forced : current * LoadResistance, current };
            }
            double measured = Math.Max(-limit, Math.Min(limit, forced * LoadResistance));
            return new[] { measured, tracking ? forced : measured / LoadResistance };
        }

        private double[][] Take(DataBlock block, ChannelDataDecoder[] columns, int maxRows)
        {
            int[] index = columns.Select(c => 2 * Array.IndexOf(block.Channels, c.Channel) + (c.Current ? 1 : 0)).ToArray();
            double[][] rows = block.Rows.Skip(block.Next).Take(Math.Max(0, maxRows)).Select(r => index.Select(k => r[k]).ToArray()).ToArray();
            block.Next += rows.Length;
            if (block.Next == block.Rows.Count)
            {
                this.blocks.Remove(block);
                this.dataEnded = true;
            }
            return rows;
        }

        /// <summary>
        /// The sweep points: Count points linear or log; a double sweep's later steps come back.
        /// </summary>
        private sealed class Sweep
        {
            public Sweep(bool log, int count)
            {
                this.Log = log;
                this.Count = count;
            }

            public bool Log { get; private set; }

            public int Count { get; private set; }

            public double Sample(double start, double stop, int step)
            {
                int point = step < this.Count ? step : 2 * this.Count - 1 - step;
                return start == stop ? start : this.Log ? ExponentialSeries.Sample(start, stop, this.Count, point) : LinearSeries.Sample(start, stop, this.Count, point);
            }
        }

        /// <summary>
        /// Rows of one measurement: V and I of each channel in turn; Sampled for a channel's
        /// direct-sampled rows.
        /// </summary>
        private sealed class DataBlock
        {
            public DataBlock(Channel[] channels, bool sampled)
            {
                this.Channels = channels;
                this.Sampled = sampled;
                this.Rows = new List<double[]>();
            }

            public Channel[] Channels { get; private set; }

            public bool Sampled { get; private set; }

            public List<double[]> Rows { get; private set; }

            public int Next { get; set; }
        }
    }
}
