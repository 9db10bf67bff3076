// Stand-in for the host's DataModels.IntegralQualifiedDouble: a count, kept as a whole number.
namespace Agilent.B1500.DataModels
{
    public class IntegralQualifiedDouble : QualifiedDouble
    {
        public IntegralQualifiedDouble(int value) : base(value, int.MaxValue, 1.0, new ValidValidityQualifier()) { }
    }
}
