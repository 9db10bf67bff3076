// Stand-in for the host's Library.ModuleBinding: refers to a function module by its id and holds
// the very module it was bound to.
using System;

namespace Agilent.B1500.Library
{
    public class ModuleBinding
    {
        private readonly Guid moduleId;
        private readonly FunctionModule module;

        public ModuleBinding() : this(Guid.Empty) { }

        public ModuleBinding(FunctionModule target)
        {
            this.moduleId = target.ModuleId;
            this.module = target;
        }

        /// <summary>
        /// Binds the module of the id that the store holds now, if any.
        /// </summary>
        public ModuleBinding(Guid moduleId)
        {
            this.moduleId = moduleId;
            this.module = FunctionModule.Find(moduleId);
        }

        public Guid ModuleId { get { return this.moduleId; } }

        /// <summary>
        /// The module bound, or null when the store held none of the id.
        /// </summary>
        protected FunctionModule FunctionModule { get { return this.module; } }

        public FunctionModule Bound { get { return this.module; } }

        public bool IsBindable { get { return this.module != null; } }
    }
}
