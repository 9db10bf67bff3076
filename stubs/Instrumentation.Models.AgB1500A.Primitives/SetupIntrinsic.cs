// Stand-in for the instrument layer's SetupIntrinsic: values shown for switched-off settings.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public static class SetupIntrinsic
    {
        public static IQualifiedDouble CreateOutputVoltageComparisonOff() { return Off(); }

        /// <summary>
        /// A power compliance [W] at 1 mW resolution, shown as OFF when 0.
        /// </summary>
        public static IQualifiedDouble CreatePwrCmp(Smu smu, double power)
        {
            return power == 0 ? Off() : new QualifiedDouble(power, int.MaxValue, 1e-3, new ValidValidityQualifier());
        }

        private static IQualifiedDouble Off() { return new QualifiedDoubleWithAlias(0, int.MaxValue, 0, new ValidValidityQualifier(), "OFF"); }
    }
}
