/*
 * Scope axis scales; Logarithm and Log are the same value.
 */
namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    public enum ScopeScale
    {
        Linear,
        Log,
        Logarithm = Log
    }
}
