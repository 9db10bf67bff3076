/*
 * Supplies a pulse base setting fixed at zero: each read builds a fresh full-scale zero, and the
 * list holds exactly one.
 */
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class NullSmuPulseBaseSetting : ISmuPulseBaseSetting
    {
        private static IQualifiedDouble CreateZero()
        {
            return new FullScaleQualifiedDouble(0.0);
        }

        IQualifiedDouble ISmuPulseBaseSetting.PulseBase
        {
            get { return CreateZero(); }
            // Assigned values are discarded, so reads stay zero.
            set { }
        }

        IQualifiedDouble[] ISmuPulseBaseSetting.PulseBases
        {
            get { return new[] { CreateZero() }; }
        }
    }
}
