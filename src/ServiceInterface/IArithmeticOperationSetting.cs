namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The computed columns OP1..OP6; an operation read is a copy, and one written replaces the
    /// stored one.
    /// </summary>
    public interface IArithmeticOperationSetting
    {
        int Count { get; }

        ArithmeticBinomialOperation this[int index] { get; set; }
    }
}
