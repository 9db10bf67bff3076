// Stand-in for the instrument layer's ChannelDataGenerator: makes the column of a datum that is
// not measured (e.g. a forced value) from the settings, one value per step.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives
{
    public abstract class ChannelDataGenerator
    {
        private readonly DatumDescriptor datum;

        protected ChannelDataGenerator(DatumDescriptor datum) { this.datum = datum; }

        public DatumDescriptor Datum { get { return this.datum; } }

        /// <summary>
        /// The value at step index (0-based; a double sweep counts its way back on).
        /// </summary>
        public abstract IQualifiedDouble Generate(int index);
    }
}
