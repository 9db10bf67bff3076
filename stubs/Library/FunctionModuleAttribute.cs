// Stand-in for the host's Library.FunctionModuleAttribute: names a module's code, data and profile kinds.
using System;

namespace Agilent.B1500.Library
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class FunctionModuleAttribute : Attribute
    {
        public FunctionModuleAttribute(Type codeModule, Type dataModule, Type profile)
        {
            this.CodeModule = codeModule;
            this.DataModule = dataModule;
            this.Profile = profile;
        }

        public Type CodeModule { get; private set; }

        public Type DataModule { get; private set; }

        public Type Profile { get; private set; }

        public bool ModificationControl { get; set; }
    }
}
