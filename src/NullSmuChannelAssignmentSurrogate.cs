using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    /// <summary>
    /// Provide an implementation of <b>ISmuChannelAssignmentSurrogate</b> which guarantees there is nothing to do
    /// for any events.
    /// </summary>
    public class NullSmuChannelAssignmentSurrogate : ISmuChannelAssignmentSurrogate
    {
        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The instance of <see cref="SmuDescriptor" />.
        /// Not to be <see langword="null" />.</param>
        public void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The name of the data.</param>
        public void ActForVNameSwap(SmuChannelAssignment assigned, string released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The name of the data.</param>
        public void ActForINameSwap(SmuChannelAssignment assigned, string released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The output mode.</param>
        public void ActForModeSwap(SmuChannelAssignment assigned, SmuOutputMode released)
        {
        }

        /// <summary>
        /// Does nothing for the event.
        /// </summary>
        /// <param name="assigned">The instance of <see cref="SmuChannelAssignment" />.
        /// Not to be <see langword="null" />.</param>
        /// <param name="released">The output function.</param>
        public void ActForFunctionSwap(SmuChannelAssignment assigned, SmuOutputFunction released)
        {
        }
    }
}
