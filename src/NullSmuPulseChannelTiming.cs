/*
 * Pulse timing with no real window: peak start and end report double.MaxValue and the minimum
 * period reports zero, each as a new full-scale value per read.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
	using Agilent.B1500.DataModels;

	public class NullSmuPulseChannelTiming : ISmuPulseChannelTiming
    {
		IQualifiedDouble ISmuPulseChannelTiming.PeakStart
		{
			get
			{
				return new FullScaleQualifiedDouble(double.MaxValue);
			}
		}
		IQualifiedDouble ISmuPulseChannelTiming.PeakEnd
		{
			get
			{
				return new FullScaleQualifiedDouble(double.MaxValue);
			}
		}
		IQualifiedDouble ISmuPulseChannelTiming.MinPeriod
		{
			get
			{
				return new FullScaleQualifiedDouble(0d);
			}
		}
	}
}
