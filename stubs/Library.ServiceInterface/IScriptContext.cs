// Stand-in for the host's Library.ServiceInterface.IScriptContext: the host's script environment a
// setup may evaluate its expressions in.
namespace Agilent.B1500.Library.ServiceInterface
{
    public interface IScriptContext
    {
    }
}
