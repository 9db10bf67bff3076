// Stand-in for the host's Test.Methods.ServiceInterface.ITestProfile: what a client sees of a kind
// of test.
using System.Drawing;

namespace Agilent.B1500.Test.Methods.ServiceInterface
{
    public interface ITestProfile
    {
        string Name { get; }

        string Description { get; }

        Image Icon { get; }
    }
}
