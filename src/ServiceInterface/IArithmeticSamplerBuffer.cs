using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A computed column over time in direct sampling.
    /// </summary>
    public interface IArithmeticSamplerBuffer<TX, TY>
    {
        ITrace<TX, TY> GetTrace();

        IQualifiedDouble QualifyAt(TX time);
    }
}
