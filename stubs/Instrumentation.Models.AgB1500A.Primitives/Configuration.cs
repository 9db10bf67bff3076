// Stand-in for the instrument layer's Configuration: the mainframe's unit configuration.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class Configuration
    {
        private readonly ConfigurationMap map;

        public Configuration(ConfigurationMap map) { this.map = map; }

        public ConfigurationMap Map { get { return this.map; } }
    }
}
