/*
 * Inert SMU direct sampler that reports itself not operable and answers every query with nothing.
 * Setting reads return NaN and writes are ignored. The voltage and current traces are empty.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Every setting getter (Nos, Duration, Interval, Delay) builds a new NaN on each read, so
    /// callers can keep or modify the result. All their setters discard the value. ArmingEventCount
    /// and TimeOrigin always read 0. Collect adds no commands and reports 0. Flush and Feed report
    /// false. Both traces are the shared CompactTrace Empty, and point queries at any time give
    /// NaN. Assign ignores the unit, so the sampler never becomes bound.
    /// </summary>
    public class NullSmuDirectSampler : AutoMarshalByRefObject,
        ISmuDirectSampler, IInstrumentalSetting,
        ISmuDirectSamplerSetting, ISmuDirectSamplerBuffer<double, double>, ISmuDirectSamplerOperation
    {
        bool ISmuDirectSamplerOperation.Operable { get { return false; } }

        IQualifiedDouble ISmuDirectSamplerSetting.Nos
        {
            get { return NaN(); }
            set { }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Duration
        {
            get { return NaN(); }
            set { }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Interval
        {
            get { return NaN(); }
            set { }
        }

        IQualifiedDouble ISmuDirectSamplerSetting.Delay
        {
            get { return NaN(); }
            set { }
        }

        int ISmuDirectSamplerOperation.ArmingEventCount { get { return 0; } set { } }
        double ISmuDirectSamplerOperation.TimeOrigin { get { return 0; } set { } }


        /// <summary>
        /// Leaves the command list unchanged.
        /// </summary>
        int IInstrumentalSetting.Collect(System.Collections.Generic.List<ICommandCache> commands)
        {
            return 0;
        }

        bool ISmuDirectSamplerOperation.Flush()
        {
            return false;
        }

        bool ISmuDirectSamplerOperation.Feed()
        {
            return false;
        }

        ITrace<double, double> ISmuDirectSamplerBuffer<double, double>.GetVoltageTrace()
        {
            // Returns the shared empty trace rather than building a new one per call.
            return CompactTrace<double, double>.Empty;
        }

        ITrace<double, double> ISmuDirectSamplerBuffer<double, double>.GetCurrentTrace()
        {
            return CompactTrace<double, double>.Empty;
        }

        IQualifiedDouble ISmuDirectSamplerBuffer<double, double>.QualifyVoltageAt(double time)
        {
            return NaN();
        }

        IQualifiedDouble ISmuDirectSamplerBuffer<double, double>.QualifyCurrentAt(double time)
        {
            return NaN();
        }

        void ISmuDirectSampler.Assign(Smu unit)
        {
        }

        /// <summary>
        /// Full-scale NaN, matching the default value used by ArithmeticVariable.
        /// </summary>
        private static IQualifiedDouble NaN()
        {
            return new FullScaleQualifiedDouble(double.NaN);
        }
    }
}
