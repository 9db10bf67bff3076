/*
 * Extends the zero pulse base with null timing traits and a PulseSet event that stores no
 * handlers, so subscribers are never called.
 */
using System;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class NullSmuPulseOutputSetting : NullSmuPulseBaseSetting, ISmuPulseOutputSetting
    {
        SmuPulseTimingTraits ISmuPulseOutputSetting.Timing
        {
            get { return SmuPulseTimingTraits.Null; }
        }

        public event EventHandler PulseSet
        {
            add { }
            remove { }
        }
    }
}
