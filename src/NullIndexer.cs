using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides a implementation of <b>IIndexer</b> which singles out the null situation.
    /// </summary>
    public class NullIndexer : IIndexer
    {
        /// <summary>
        /// Gets the repetition count of the indices.
        /// </summary>
        public int Count
        {
            // A count of one lets loops over the indices run exactly once instead of skipping when
            // there is nothing to index.
            get { return 1; }
        }

        /// <summary>
        /// Gets zero.
        /// </summary>
        public int Index
        {
            // The index is fixed at zero, so callers treat the single repetition as the first one.
            get { return 0; }
        }

        /// <summary>
        /// Returns zero without advancing the <b>Index</b>.
        /// </summary>
        /// <returns>Zero.</returns>
        public int IndexNext()
        {
            // This never advances the index, so calling it any number of times keeps yielding
            // zero.
            return 0;
        }
    }
}
