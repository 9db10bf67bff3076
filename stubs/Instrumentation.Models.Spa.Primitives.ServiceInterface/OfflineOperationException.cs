// Stand-in for the instrument layer's OfflineOperationException: an operation that needs a
// connected instrument ran offline (never thrown by the simulated mainframe).
using System;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface
{
    public class OfflineOperationException : InvalidOperationException
    {
    }
}
