/*
 * Exposes whether a command is cached and returns it for sending.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface ICommandCache
    {
        bool Cached { get; }
        Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics.ICommand Cache();
    }
}
