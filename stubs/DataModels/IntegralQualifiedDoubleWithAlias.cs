// Stand-in for the host's DataModels.IntegralQualifiedDoubleWithAlias: a count shown by a word such
// as LAST or EACH.
namespace Agilent.B1500.DataModels
{
    public class IntegralQualifiedDoubleWithAlias : IntegralQualifiedDouble
    {
        private readonly string alias;

        public IntegralQualifiedDoubleWithAlias(int value, string alias) : base(value) { this.alias = alias; }

        public override string ToString() { return this.alias; }
    }
}
