// Stand-in for the host's Test.Methods.CodeModule: the code-module kind named by a module's
// [FunctionModule] attribute.
namespace Agilent.B1500.Test.Methods
{
    public class CodeModule
    {
    }
}
