// Stand-in for the host's DataModels.QualifiedDoubleRange: the two ends of a range of values.
namespace Agilent.B1500.DataModels
{
    public class QualifiedDoubleRange
    {
        private readonly IQualifiedDouble minimum;
        private readonly IQualifiedDouble maximum;

        public QualifiedDoubleRange(IQualifiedDouble minimum, IQualifiedDouble maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public IQualifiedDouble Minimum { get { return this.minimum; } }

        public IQualifiedDouble Maximum { get { return this.maximum; } }
    }
}
