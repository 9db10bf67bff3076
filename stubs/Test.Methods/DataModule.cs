// Stand-in for the host's Test.Methods.DataModule: the data-module kind named by a module's
// [FunctionModule] attribute.
namespace Agilent.B1500.Test.Methods
{
    public class DataModule
    {
    }
}
