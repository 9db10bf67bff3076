using System;
using System.Collections.Generic;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provide an implementation of <b>ISmuChannelConfigurationSurrogate</b> which guarantees there is nothing to do
    /// for any events.
    /// </summary>
    public class NullSmuChannelConfigurationSurrogate : ISmuChannelConfigurationSurrogate
    {
        /// <summary>
        /// Gets false.
        /// </summary>
        public bool Aligned
        {
            // Aligned is always false because Align does nothing, so the configuration is never
            // reported as aligned.
            get { return false; }
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="order">The instance of sorted SMU unit descriptors. Not to be <see langword="null"/>.</param>
        public void Align(List<SmuDescriptor> order)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment"/>.
        /// Not to be <see langword="null"/>.</param>
        /// <param name="released">The instance of <see cref="SmuDescriptor"/>.
        /// Not to be <see langword="null"/>.</param>
        public void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment"/> as modifier.
        /// Not to be <see langword="null"/>.</param>
        /// <param name="replaced">The instance of <see cref="SmuChannelAssignment"/> as the same channel.
        /// Not to be <see langword="null"/>.</param>
        public void ActForFunctionSwap(SmuChannelAssignment assigned, SmuChannelAssignment replaced)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="index">The locator of channel to be inserted.</param>
        /// <param name="inserted">The instance of <see cref="SmuChannelAssignment"/> as inserted channel. Not to be
        /// <see langword="null"/>.</param>
        public void ActForInsertion(int index, SmuChannelAssignment inserted)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="removed">The instance of removed <see cref="SmuChannelAssignment"/>. Not to be
        /// <see langword="null"/>.</param>
        public void ActForRemoval(SmuChannelAssignment removed)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="from">The channel index to be moved.</param>
        /// <param name="to">The channel index to be moved to.</param>
        public void ActForMovement(int from, int to)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="String"/>.</param>
        /// <param name="released">The instance of <see cref="String"/>.</param>
        public void ActForDataNameSwap(string assigned, string released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The instance of <see cref="SmuOutputMode"/>.</param>
        public void ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The instance of <see cref="SmuOutputFunction"/>.</param>
        public void ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released)
        {
        }
    }
}
