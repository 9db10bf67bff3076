// Stand-in for the host's DataModels.FullScaleQualifiedDouble: a value kept at full precision.
namespace Agilent.B1500.DataModels
{
    public class FullScaleQualifiedDouble : QualifiedDouble
    {
        public FullScaleQualifiedDouble() : this(0.0) { }

        public FullScaleQualifiedDouble(double value) : base(value, int.MaxValue, 0.0, new ValidValidityQualifier()) { }

        private FullScaleQualifiedDouble(double value, bool valid) : base(value, int.MaxValue, 0.0, new ValidityQualifier(valid)) { }

        public static FullScaleQualifiedDouble Create(double value, bool valid)
        {
            return new FullScaleQualifiedDouble(value, valid);
        }
    }
}
