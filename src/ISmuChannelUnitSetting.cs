/*
 * Declares the settings contract for one SMU channel: its unit descriptor, output order, output
 * mode and function, plus an IsNull flag. The Assign, SyncUnitAssignment and AssignOutputOrder
 * methods return ISmuChannelUnitSetting, which lets calls be chained. Collect returns nothing and
 * instead adds its results to the string collection, decoder list and generator list that the
 * caller passes in.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Agilent.B1500.Test.Methods.TracerTest {
    using Prm = Instrumentation.Models.AgB1500A.Primitives;
    using bmath = Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics.BigMouthMath;

    public interface ISmuChannelUnitSetting {
        bool IsNull { get; }

        Prm.ServiceInterface.SmuDescriptor Unit { get; }

        int OutputOrder { get; }

        ServiceInterface.SmuOutputMode OutputMode { get; }
        ServiceInterface.SmuOutputFunction OutputFunction { get; }
        ISmuChannelUnitSetting Assign(Prm.ServiceInterface.SmuDescriptor unit);

        ISmuChannelUnitSetting SyncUnitAssignment();

        ISmuChannelUnitSetting AssignOutputOrder(int value);

        ISmuChannelUnitSetting Assign(ServiceInterface.SmuOutputMode outputMode);

        void Collect(StringCollection data, List<KeyValuePair<Instrumentation.Models.AgB1500A.Intrinsics.Channel, Instrumentation.Models.AgB1500A.Primitives.ChannelDataDecoder[]>> decoderEntries, List<Instrumentation.Models.Spa.Primitives.ChannelDataGenerator> generators);
    }
}
