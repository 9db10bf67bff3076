using System;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public partial class Command<T>
    {
        /// <summary>
        /// True when both buffers hold equal commands.
        /// </summary>
        public bool BufferEquals(Command<T> x) { return x != null && this.buffer.Equals(x.buffer); }

        /// <summary>
        /// The cache is valid while it equals the buffer, so any edit of the buffer makes it stale.
        /// </summary>
        private bool TestCacheValidity() { return this.cache != null && this.cache.Equals(this.buffer); }
    }
}
