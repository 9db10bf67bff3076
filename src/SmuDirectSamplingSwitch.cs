/*
 * Switches a direct sampler on and off by pointing the active sampler at either the real sampler
 * or a null sampler. Enabling sets both the active and the pending sampler. Suspend parks only the
 * active one on the null sampler, and Resume restores it from the pending one, so a suspension
 * keeps the enabled state.
 */
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public sealed class SmuDirectSamplingSwitch : ICloneable
    {
        #region Fields

        readonly ISmuDirectSampler nop;
        readonly ISmuDirectSampler op;

        ISmuDirectSampler sampler;
        ISmuDirectSampler pending;

        #endregion

        #region Constructors

        public SmuDirectSamplingSwitch()
        {
            this.nop = new NullSmuDirectSampler();
            // Without a real sampler, op is the null sampler itself, so enabling leaves Enabled
            // false.
            this.op = this.nop;

            this.sampler = this.nop;
            this.pending = this.nop;
        }

        public SmuDirectSamplingSwitch(ISmuDirectSampler op)
        {
            this.nop = new NullSmuDirectSampler();
            this.op = Typesafe.ThrowForNull(op);

            this.sampler = this.nop;
            this.pending = this.nop;
        }

        /// <summary>
        /// A switch over its own sampler that takes x's enabled and suspended state.
        /// </summary>
        public SmuDirectSamplingSwitch(ISmuDirectSampler op, SmuDirectSamplingSwitch x) : this(op)
        {
            // Compares x's samplers with x's own null sampler and carries that on/off state,
            // including any suspension in effect, over to this switch.
            this.sampler = x.sampler == x.nop ? this.nop : this.op;
            this.pending = x.pending == x.nop ? this.nop : this.op;
        }

        private SmuDirectSamplingSwitch(SmuDirectSamplingSwitch x)
        {
            // The clone shares the same null and real sampler objects but keeps its own on/off
            // fields.
            this.nop = x.nop;
            this.op = x.op;
            this.sampler = x.sampler;
            this.pending = x.pending;
        }

        #endregion

        #region Properties

        public bool Operable
        {
            get { return this.op.Operable; }
        }

        public bool Enabled
        {
            // Reads false while suspended, even if the switch is enabled.
            get { return this.sampler != this.nop; }
            set { this.sampler = this.pending = value ? this.op : this.nop; }
        }

        public ISmuDirectSampler Sampler
        {
            get { return this.sampler; }
        }

        #endregion

        #region Methods

        public object Clone()
        {
            return new SmuDirectSamplingSwitch(this);
        }

        public void Assign(Smu unit)
        {
            this.op.Assign(unit);
        }

        public void Suspend()
        {
            this.sampler = this.nop;
        }

        public void Resume()
        {
            this.sampler = this.pending;
        }

        #endregion
    }
}
