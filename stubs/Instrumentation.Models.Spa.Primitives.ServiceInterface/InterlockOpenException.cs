// Stand-in for the instrument layer's InterlockOpenException: the interlock opened while outputs
// were above the threshold voltage.
using System;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface
{
    public class InterlockOpenException : Exception
    {
        public InterlockOpenException(double vth) : base("Interlock opened (threshold " + vth + " V).") { }
    }
}
