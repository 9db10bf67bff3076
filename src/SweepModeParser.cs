/*
 * Reads a sweep mode from text by parsing an integer with IntParser and handing it to
 * SweepMode.Decode; any failure comes from one of those two calls.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using SIM = Agilent.B1500.Instrumentation.Models;
    using TM = Agilent.B1500.Transport;
    
    public class SweepModeParser : TM.IParser<SIM.AgB1500A.Intrinsics.SweepMode>
    {
        #region IParser<SweepMode> Members

        public SIM.AgB1500A.Intrinsics.SweepMode Parse(string value)
        {
            return SIM.AgB1500A.Intrinsics.SweepMode.Decode(new TM.IntParser().Parse(value));
        }

        #endregion
    }
}
