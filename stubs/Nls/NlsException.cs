// Stand-in for the host's Nls.NlsException: a failure reported with a localized message.
using System;

namespace Agilent.B1500.Nls
{
    public class NlsException : Exception
    {
    }
}
