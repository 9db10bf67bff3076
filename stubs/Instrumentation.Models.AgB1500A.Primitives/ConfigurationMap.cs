// Stand-in for the instrument layer's ConfigurationMap: the SMUs installed, named SMU<channel>,
// found by the channel their descriptor qualifies.
using System;
using System.Linq;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class ConfigurationMap
    {
        private readonly Smu[] smus;

        public ConfigurationMap(params Smu[] smus) { this.smus = smus; }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no SMU is on the channel the descriptor names.
        /// </summary>
        public Smu this[ISmuDescriptor unit]
        {
            get
            {
                Smu smu = this.smus.FirstOrDefault(s => (int)s.Channel == unit.Qualifier);
                if (smu == null) { throw new ArgumentOutOfRangeException("unit", "No SMU on channel " + unit.Qualifier + "."); }
                return smu;
            }
        }

        public SmuDescriptorSet GetSmuDescriptors()
        {
            return new SmuDescriptorSet(this.smus.Select(s => new SmuDescriptor("SMU" + (int)s.Channel, (int)s.Channel)));
        }
    }
}
