using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The voltage and current one SMU sampled directly, over time.
    /// </summary>
    public interface ISmuDirectSamplerBuffer<TX, TY>
    {
        ITrace<TX, TY> GetVoltageTrace();

        ITrace<TX, TY> GetCurrentTrace();

        IQualifiedDouble QualifyVoltageAt(TX time);

        IQualifiedDouble QualifyCurrentAt(TX time);
    }
}
