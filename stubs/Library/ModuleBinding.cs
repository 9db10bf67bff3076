// Stand-in for the host's Library.ModuleBinding: refers to a function module by its id.
using System;

namespace Agilent.B1500.Library
{
    public class ModuleBinding
    {
        private readonly Guid moduleId;

        public ModuleBinding() : this(Guid.Empty) { }

        public ModuleBinding(FunctionModule target) : this(target.ModuleId) { }

        public ModuleBinding(Guid moduleId) { this.moduleId = moduleId; }

        public Guid ModuleId { get { return this.moduleId; } }

        /// <summary>
        /// The module the id refers to, or null when the store holds none.
        /// </summary>
        protected FunctionModule FunctionModule { get { return FunctionModule.Find(this.moduleId); } }

        public FunctionModule Bound { get { return this.FunctionModule; } }

        public bool IsBindable { get { return this.FunctionModule != null; } }
    }
}
