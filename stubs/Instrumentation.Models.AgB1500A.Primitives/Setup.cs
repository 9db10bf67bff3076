// Stand-in for the instrument layer's Setup: the base of a setting made for one mainframe; also
// gives the global (simulated) mainframe and the instrument's error check.
using System;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public abstract class Setup
    {
        private static readonly ISetupContext globalContext = new SimulatedMainframe();

        private readonly ISetupContext context;

        protected Setup(ISetupContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }
            this.context = context;
        }

        protected Setup(Setup x) { this.context = x.context; }

        /// <summary>
        /// The mainframe of this program: a simulated one (SimulatedMainframe).
        /// </summary>
        public static ISetupContext GlobalContext { get { return globalContext; } }

        protected ISetupContext Context { get { return this.context; } }

        /// <summary>
        /// Reads the context's pending instrument errors and throws InvalidOperationException for
        /// the first one whose code is not in mask.
        /// </summary>
        public static void ThrowOnError(ISetupContext context, ErrorCode[] mask)
        {
            foreach (int code in context.Cuio.ReadErrors())
            {
                if (mask == null || !mask.Contains(new ErrorCode(code)))
                {
                    throw new InvalidOperationException("Instrument error " + code + ".");
                }
            }
        }

        public abstract void Preset(ISetupContext context);

        public abstract void SetUp();

        /// <summary>
        /// An SMU of the medium-power kind on the channel the qualifier numbers, for a unit the
        /// mainframe does not hold.
        /// </summary>
        protected static Smu CreateSmu(int qualifier) { return new Smu((Channel)qualifier, SmuTraits.MediumPower); }
    }
}
