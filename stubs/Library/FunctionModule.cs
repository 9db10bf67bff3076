// Stand-in for the host's Library.FunctionModule: a module the host keeps in its module store,
// found again by its id through a binding, or as the stored default of its type.
using System;
using System.Collections.Generic;

namespace Agilent.B1500.Library
{
    public abstract class FunctionModule
    {
        private static readonly Dictionary<Guid, WeakReference<FunctionModule>> modules = new Dictionary<Guid, WeakReference<FunctionModule>>();
        private static readonly Dictionary<Type, FunctionModule> defaults = new Dictionary<Type, FunctionModule>();

        private readonly Guid moduleId;

        protected FunctionModule()
        {
            this.moduleId = Guid.NewGuid();
            lock (modules) { modules[this.moduleId] = new WeakReference<FunctionModule>(this); }
        }

        public Guid ModuleId { get { return this.moduleId; } }

        /// <summary>
        /// The module stored as the default of the type; throws ModuleNotFoundException when none is.
        /// </summary>
        public static object CreateDefaultModuleInstance(Type type)
        {
            lock (modules)
            {
                FunctionModule module;
                if (defaults.TryGetValue(type, out module)) { return module; }
            }
            throw new ModuleNotFoundException(type.FullName);
        }

        /// <summary>
        /// The host's part: keeps the module as the default of its type.
        /// </summary>
        public static void StoreDefaultModuleInstance(FunctionModule module)
        {
            lock (modules) { defaults[module.GetType()] = module; }
        }

        internal static FunctionModule Find(Guid moduleId)
        {
            lock (modules)
            {
                WeakReference<FunctionModule> reference;
                FunctionModule module;
                return modules.TryGetValue(moduleId, out reference) && reference.TryGetTarget(out module) ? module : null;
            }
        }
    }
}
