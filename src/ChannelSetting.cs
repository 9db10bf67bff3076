/*
 * Base for settings tied to one channel unit of type T. The unit must be non-null at construction
 * and when replaced through Assign. Subclasses bring their own state into line with a new unit in
 * ConformToUnit.
 */
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Nls;
using Agilent.B1500.Transport;
using Agilent.B1500.Library;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Spa.Functions;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public abstract class ChannelSetting<T> : InstrumentalSetting
    {
        protected T unit;


        /// <summary>
        /// Runs inside Assign while base.sync is held, after the field already holds the new unit.
        /// </summary>
        protected abstract void ConformToUnit(T unit);

        protected ChannelSetting(ISetupContext context, T unit) : base(context)
        {
            this.unit = Typesafe.ThrowForNull(unit);
        }

        /// <summary>
        /// The copy shares the same unit instance rather than a clone.
        /// </summary>
        protected ChannelSetting(ChannelSetting<T> x) : base(x)
        {
            this.unit = x.unit;
        }


        protected T Unit
        {
            get { return this.unit; }
        }


        public void Assign(T unit)
        {
            lock (base.sync)
            {
                this.unit = Typesafe.ThrowForNull(unit);
                // Running this under the lock keeps other lock holders from seeing the new unit
                // before dependent state matches it.
                ConformToUnit(this.unit);
            }
        }


        protected static T GetUnit(ChannelSetting<T> x)
        {
            return x.Unit;
        }
    }
}
