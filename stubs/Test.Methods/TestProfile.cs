// Stand-in for the host's Test.Methods.TestProfile: the function module of one kind of test, with
// its name, description and icon.
using System.Drawing;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.ServiceInterface;

namespace Agilent.B1500.Test.Methods
{
    public abstract class TestProfile : FunctionModule, ITestProfile
    {
        public string Name { get { return this.GetName(); } }

        public string Description { get { return this.GetDescription(); } }

        public Image Icon { get { return this.GetIcon(); } }

        protected abstract string GetName();

        protected abstract string GetDescription();

        protected abstract Image GetIcon();

        public class Binding : ModuleBinding
        {
        }
    }
}
