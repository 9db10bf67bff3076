/*
 * Wraps a command in a working buffer and an optional snapshot. Cache clones the buffer into the
 * snapshot and returns it, ClearCache drops it, and Cached reports TestCacheValidity.
 */
using System;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public partial class Command<T> : ICommandCache, ICloneable where T : class, ICommand, new()
    {
        private T buffer, cache;
        public Command() : this(new T()) { }
        public Command(T command) { this.buffer = Typesafe.ThrowForNull(command); this.cache = null; }
        /// <summary>
        /// A copy clones the buffer but starts with no cache.
        /// </summary>
        public Command(Command<T> x) { this.buffer = Typesafe.Clone(x.buffer); this.cache = null; }

        public bool Cached
        {
            get { return TestCacheValidity(); }
        }

        public T Buffer
        {
            get { return buffer; }
        }


        object ICloneable.Clone() { return new Command<T>(this); }

        /// <summary>
        /// Both Cache forms overwrite any earlier snapshot with a fresh clone.
        /// </summary>
        ICommand ICommandCache.Cache() { return this.cache = Typesafe.Clone(this.buffer); }
        public T Cache() { return this.cache = Typesafe.Clone(this.buffer); }

        public Command<T> ClearCache() { this.cache = null; return this; }
    }
}
