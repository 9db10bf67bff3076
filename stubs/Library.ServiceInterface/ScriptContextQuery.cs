// Stand-in for the host's Library.ServiceInterface.ScriptContextQuery: asks the host for the script
// context of the test being run.
namespace Agilent.B1500.Library.ServiceInterface
{
    public delegate IScriptContext ScriptContextQuery();
}
