using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Represents a stop-condition range with physically-qualified data.
    /// </summary>
    public class QualifiedStopRange : IRange<IQualifiedDouble, IQualifiedDouble>
    {
        /// <summary>
        /// The stop condition holds plain doubles, and this class wraps its range as qualified
        /// values.
        /// </summary>
        private readonly IStopCondition<double, double> stopCondition;

        /// <summary>
        /// Initializes a new instance of the <see cref="QualifiedStopRange" /> with a <see cref="IStopCondition{Double, Double}" />
        /// instance which is to be qualified.
        /// </summary>
        /// <param name="stopCondition">The instance of <see cref="IStopCondition{Double, Double}" />.
        /// Not to be <see langword="null"/>.</param>
        public QualifiedStopRange(IStopCondition<double, double> stopCondition)
        {
            // A null stop condition is rejected here, so the getters can read StopRange without a
            // null check.
            this.stopCondition = Typesafe.ThrowForNull(stopCondition);
        }

        ISample<IQualifiedDouble, IQualifiedDouble> IRange<IQualifiedDouble, IQualifiedDouble>.Minimum
        {
            // The range is read from the stop condition on every call, so later changes to its
            // stop range show through.
            get { return CreateQualifiedSample(stopCondition.StopRange.Minimum); }
        }

        ISample<IQualifiedDouble, IQualifiedDouble> IRange<IQualifiedDouble, IQualifiedDouble>.Maximum
        {
            get { return CreateQualifiedSample(stopCondition.StopRange.Maximum); }
        }

        private static Sample<IQualifiedDouble, IQualifiedDouble> CreateQualifiedSample(ISample<double, double> sample)
        {
            // Both axes are wrapped as full-scale qualified values, so any other qualification on
            // the source doubles is not carried over.
            return new Sample<IQualifiedDouble, IQualifiedDouble>(new FullScaleQualifiedDouble(sample.X), new FullScaleQualifiedDouble(sample.Y));
        }
    }
}
