namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// The X-Y samples of one trace and the range they were taken for.
    /// </summary>
    public interface ITrace<TX, TY>
    {
        int Index { get; }

        Range<TX, TY> Range { get; }

        Sample<TX, TY>[] Samples { get; }
    }
}
