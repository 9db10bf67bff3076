// The simulated instrument: stands in for the mainframe behind Setup.GlobalContext, four SMUs of
// the medium-power kind (SMU1..SMU4 on channels 1..4) and a SimulatedControlUnitIO.
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class SimulatedMainframe : ISetupContext
    {
        private readonly SimulatedControlUnitIO cuio = new SimulatedControlUnitIO();
        private readonly Configuration configuration = new Configuration(new ConfigurationMap(
            new Smu(Channel.Ch1, SmuTraits.MediumPower),
            new Smu(Channel.Ch2, SmuTraits.MediumPower),
            new Smu(Channel.Ch3, SmuTraits.MediumPower),
            new Smu(Channel.Ch4, SmuTraits.MediumPower)));

        /// <summary>
        /// A SimulatedControlUnitIO.
        /// </summary>
        public IControlUnitIO Cuio { get { return this.cuio; } }

        public Configuration Configuration { get { return this.configuration; } }

        public Ait HsAdcSetting { get; set; }

        /// <summary>
        /// Always null: the simulated SMUs have no high-resolution A/D converter.
        /// </summary>
        public Ait HrAdcSetting { get { return null; } }
    }
}
