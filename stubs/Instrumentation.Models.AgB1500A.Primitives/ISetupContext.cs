// Stand-in for the instrument layer's ISetupContext: the mainframe a setup is made for, its IO,
// its unit configuration and the A/D converter settings in use.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public interface ISetupContext
    {
        IControlUnitIO Cuio { get; }

        Configuration Configuration { get; }

        Ait HsAdcSetting { get; set; }

        Ait HrAdcSetting { get; }
    }
}
