// Stand-in for the instrument layer's SweepMode: the sweep mode parameter of the sweep commands,
// coded 1 linear single, 2 log single, 3 linear double, 4 log double. The kind of sweep shows in
// the subclass: LinearSweepMode, LogSweepMode and their double (there-and-back) forms.
using System;
using Agilent.B1500.Instrumentation.Models.Generic.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class SweepMode : MbrIntegralAsciiCommandParameter
    {
        public static readonly SweepMode LinearSingle = new LinearSweepMode(1);
        public static readonly SweepMode LogSingle = new LogSweepMode(2);
        public static readonly SweepMode LinearDouble = new LinearDoubleSweepMode(3);
        public static readonly SweepMode LogDouble = new LogDoubleSweepMode(4);

        internal SweepMode(int code) : base(code) { }

        public static SweepMode Decode(int code)
        {
            switch (code)
            {
                case 1: return LinearSingle;
                case 2: return LogSingle;
                case 3: return LinearDouble;
                case 4: return LogDouble;
            }
            throw new ArgumentOutOfRangeException("code");
        }
    }
}
