using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provides a rejecting implementation of <see cref="ISampleFinder{TX,TY}" />, means that <see cref="Found" />
    /// always returns <see langword="false" />.
    /// </summary>
    /// <typeparam name="TX">The type of X-axis data of the samples.</typeparam>
    /// <typeparam name="TY">The type of Y-axis data of the samples.</typeparam>
    public class NullSampleFinder<TX, TY> : ISampleFinder<TX, TY>
    {
        /// <summary>
        /// Determines whether the specified sample X-Y values as the predicate target were found or not.
        /// The <see cref="Found" /> property never becomes <see langword="true" />.
        /// </summary>
        /// <param name="sample">The sample X-Y values which is not examined at all.</param>
        /// <returns>The <i>[in]</i> <paramref name="sample" /> simply.</returns>
        public Sample<TX, TY> Find(Sample<TX, TY> sample)
        {
            // The sample is returned unchanged and unexamined, so this finder can sit in a
            // pipeline without affecting data.
            return sample;
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="Find" /> method has found any samples or not. This
        /// implemenation always returns <see langword="false" />.
        /// </summary>
        public bool Found
        {
            // Found is constant, so a search with this finder never reports a hit, no matter how
            // many samples pass through.
            get { return false; }
        }
    }
}
