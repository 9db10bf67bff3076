// Stand-in for the host's DataModels.ValidityQualifier: tells whether a qualified value is valid.
namespace Agilent.B1500.DataModels
{
    public class ValidityQualifier
    {
        private readonly bool valid;

        public ValidityQualifier(bool valid) { this.valid = valid; }

        public bool Valid { get { return this.valid; } }
    }
}
