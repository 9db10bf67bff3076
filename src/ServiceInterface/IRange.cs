namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A rectangle spanned by two corner samples.
    /// </summary>
    public interface IRange<TX, TY>
    {
        ISample<TX, TY> Minimum { get; }

        ISample<TX, TY> Maximum { get; }
    }
}
