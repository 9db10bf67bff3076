// Stand-in for the host's DataModels.QualifiedDoubleWithAlias: a value shown by a word such as AUTO.
namespace Agilent.B1500.DataModels
{
    public class QualifiedDoubleWithAlias : QualifiedDouble
    {
        private readonly string alias;

        public QualifiedDoubleWithAlias(double value, int digits, double resolution, ValidityQualifier qualifier, string alias) : base(value, digits, resolution, qualifier)
        {
            this.alias = alias;
        }

        public override string ToString() { return this.alias; }
    }
}
