// Stand-in for the host's Library.ModuleNotFoundException: no module of the kind asked is stored.
using System;

namespace Agilent.B1500.Library
{
    public class ModuleNotFoundException : Exception
    {
        public ModuleNotFoundException(string message) : base(message) { }
    }
}
