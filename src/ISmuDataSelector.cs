using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// A channel setting that selects what its channel monitors and returns the decoders of that
    /// data, and a generator for the data it forces rather than measures.
    /// </summary>
    public interface ISmuDataSelector : IOutputOrderPredicate
    {
        void SelectVI(DatumDescriptor vDatum, DatumDescriptor iDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator);

        void SelectV(DatumDescriptor vDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator);

        void SelectI(DatumDescriptor iDatum, out Channel channel, out ChannelDataDecoder[] decoders, out ChannelDataGenerator generator);
    }
}
