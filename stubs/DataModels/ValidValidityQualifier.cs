// Stand-in for the host's DataModels.ValidValidityQualifier: the qualifier of a valid value.
namespace Agilent.B1500.DataModels
{
    public class ValidValidityQualifier : ValidityQualifier
    {
        public ValidValidityQualifier() : base(true) { }
    }
}
