// Stand-in for the host's Transport.ServiceInterface.PackageImportFailureException: a stored setup
// could not be taken in.
using System;

namespace Agilent.B1500.Transport.ServiceInterface
{
    public class PackageImportFailureException : Exception
    {
        public PackageImportFailureException(string title, Exception inner) : base("The setup '" + title + "' could not be imported: " + inner.Message, inner) { }
    }
}
