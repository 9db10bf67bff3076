using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// How the channels measure: aperture time and delay, and direct sampling.
    /// </summary>
    public interface ISmuMonitorCommonSetting
    {
        IQualifiedDouble ApertureTime { get; set; }

        IQualifiedDouble[] ApertureTimes { get; }

        IQualifiedDouble ActualApertureDelay { get; }

        IQualifiedDouble ApertureDelay { get; set; }

        IQualifiedDouble[] ApertureDelays { get; }

        ISmuDirectSamplingCommonSetting DirectSampling { get; }
    }
}
