/*
 * Writes a sweep mode as text by casting it to MbrIntegralAsciiCommandParameter and formatting its
 * integer Code with IntTextizer, the counterpart of SweepModeParser.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using SIM = Agilent.B1500.Instrumentation.Models;
    using TM = Agilent.B1500.Transport;

    public class SweepModeTextizer : TM.ITextizer<SIM.AgB1500A.Intrinsics.SweepMode>
    {
        #region ITextizer<SweepMode> Members

        public string Textize(SIM.AgB1500A.Intrinsics.SweepMode value)
        {
            return new TM.IntTextizer().Textize(((SIM.Generic.Intrinsics.MbrIntegralAsciiCommandParameter)value).Code); 
        }

        #endregion
    }
}
