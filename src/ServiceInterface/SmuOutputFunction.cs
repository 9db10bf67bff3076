namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// What a channel's output does in a trace: stays constant, sweeps in each step (primary), or
    /// moves from step to step (secondary).
    /// </summary>
    public enum SmuOutputFunction
    {
        Constant,
        Primary,
        Secondary
    }
}
