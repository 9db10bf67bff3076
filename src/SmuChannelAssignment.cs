/*
 * Holds one channel's unit, data names, output mode and function, and tells a surrogate of each
 * change. Every setter stores the new value first and then calls the surrogate with this
 * assignment and the value it replaced, so the surrogate reads the new state from the object. The
 * surrogate is never null: it starts as a NullSmuChannelAssignmentSurrogate, and setting null
 * installs a new one.
 */
using System;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// One channel of the configuration: the unit it drives, the names of its voltage and current
    /// data, what it forces and what it does in a trace. Each change is reported to the surrogate
    /// with the value it released.
    /// </summary>
    public class SmuChannelAssignment : ISmuDataName
    {
        private SmuDescriptor unit;
        private string vName;
        private string iName;
        private SmuOutputMode mode;
        private SmuOutputFunction function;
        private ISmuChannelAssignmentSurrogate surrogate = new NullSmuChannelAssignmentSurrogate();

        public SmuChannelAssignment(SmuDescriptor unit, string vName, string iName, SmuOutputMode mode, SmuOutputFunction function)
        {
            // Unit and both names pass through Typesafe.ThrowForNull before being stored; mode and
            // function are enums and get no check.
            this.unit = Typesafe.ThrowForNull(unit);
            this.vName = Typesafe.ThrowForNull(vName);
            this.iName = Typesafe.ThrowForNull(iName);
            this.mode = mode;
            this.function = function;
            // Options starts as a new ChannelUnitOption, and replacing it is not reported to the
            // surrogate.
            this.Options = new ChannelUnitOption();
        }

        public ISmuChannelAssignmentSurrogate Surrogate { set { this.surrogate = value ?? new NullSmuChannelAssignmentSurrogate(); } }

        public SmuDescriptor Unit
        {
            get { return this.unit; }
            // The surrogate is called even when the new unit equals the old one, since no
            // comparison is made.
            set { SmuDescriptor released = this.unit; this.unit = Typesafe.ThrowForNull(value); this.surrogate.ActForUnitSwap(this, released); }
        }

        public string VName
        {
            get { return this.vName; }
            set { string released = this.vName; this.vName = Typesafe.ThrowForNull(value); this.surrogate.ActForVNameSwap(this, released); }
        }

        public string IName
        {
            get { return this.iName; }
            set { string released = this.iName; this.iName = Typesafe.ThrowForNull(value); this.surrogate.ActForINameSwap(this, released); }
        }

        public SmuOutputMode Mode
        {
            get { return this.mode; }
            set { SmuOutputMode released = this.mode; this.mode = value; this.surrogate.ActForModeSwap(this, released); }
        }

        public SmuOutputFunction Function
        {
            get { return this.function; }
            set { SmuOutputFunction released = this.function; this.function = value; this.surrogate.ActForFunctionSwap(this, released); }
        }

        public ChannelUnitOption Options { get; set; }

        public bool Pulsed { get { return this.mode == SmuOutputMode.VPulse || this.mode == SmuOutputMode.IPulse; } }
    }
}
