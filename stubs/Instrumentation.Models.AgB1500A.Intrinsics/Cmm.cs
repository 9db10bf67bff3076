// Stand-in for the instrument layer's Cmm command: what a channel measures. The second name of a
// mode is the name other files use for the same mode.
namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public sealed class Cmm : AsciiCommand
    {
        public enum Modes
        {
            ComplianceSide = 0,
            CurrentMeasurement = 1,
            VoltageMeasurement = 2,
            Tracking = 3,
            MeasurementValue = ComplianceSide,
            ImMeasurementValue = CurrentMeasurement,
            VmMeasurementValue = VoltageMeasurement,
            MeasurementValueWithSourceOutputValue = Tracking
        }

        public Channel Channel { get; set; }

        public Modes Mode { get; set; }
    }
}
