using System;
using System.Collections.Generic;
using Agilent.B1500.Library;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Reacts to edits of the SMU channel configuration so that dependent state can follow them.
    /// </summary>
    public interface ISmuChannelConfigurationSurrogate

    {

        bool Aligned { get; }

        /// <summary>
        /// Brings the configuration into the given SMU order; Aligned reports whether that state
        /// holds.
        /// </summary>
        void Align(List<SmuDescriptor> order);

        void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);


        /// <summary>
        /// Called with the newly assigned data name and the one it replaced.
        /// </summary>
        void ActForDataNameSwap(String assigned, String released);

        void ActForModeSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputMode released);
        void ActForFunctionSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputFunction released);

        /// <summary>
        /// Overload taking the assignment that was replaced rather than the output function
        /// released.
        /// </summary>
        void ActForFunctionSwap(SmuChannelAssignment assigned, SmuChannelAssignment replaced);

        /// <summary>
        /// Index is the position at which the assignment was inserted.
        /// </summary>
        void ActForInsertion(int index, SmuChannelAssignment added);

        void ActForRemoval(SmuChannelAssignment removed);


        /// <summary>
        /// From and to are positions within the channel list.
        /// </summary>
        void ActForMovement(int from, int to);

    }

    /// <summary>
    /// Reacts to edits of a single SMU channel assignment, each receiving the new assignment and
    /// the released value.
    /// </summary>
    public interface ISmuChannelAssignmentSurrogate

    {

        void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);


        /// <summary>
        /// Voltage and current name changes are reported separately.
        /// </summary>
        void ActForVNameSwap(SmuChannelAssignment assigned, String released);
        void ActForINameSwap(SmuChannelAssignment assigned, String released);


        void ActForModeSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputMode released);
        void ActForFunctionSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputFunction released);
    }
}
