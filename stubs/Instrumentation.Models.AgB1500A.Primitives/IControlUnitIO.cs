// Stand-in for the instrument layer's IControlUnitIO: the command and data connection to the
// mainframe's control unit.
using System;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public interface IControlUnitIO
    {
        event EventHandler ErrorOccurred;

        event EventHandler InterlockOpened;

        /// <summary>
        /// The threshold voltage [V] reported with the last interlock opening.
        /// </summary>
        double InterlockVth { get; }

        void Write(ICommand command);

        void EnterExtendedCommandMode();

        void ExitExtendedCommandMode();

        void ClearError();

        /// <summary>
        /// Returns and forgets the error codes the instrument reported since the last clear.
        /// </summary>
        int[] ReadErrors();

        /// <summary>
        /// Throws OfflineOperationException when no instrument is connected.
        /// </summary>
        void AssertOnline();

        /// <summary>
        /// Drops all measured data not read yet.
        /// </summary>
        void ClearBuffer();

        /// <summary>
        /// Up to maxRows rows of the first data block holding every column asked for, waiting at
        /// most timeoutMs; empty on timeout or after the end of a block until ClearDataEnded.
        /// </summary>
        double[][] ReadRows(ChannelDataDecoder[] columns, int maxRows, int timeoutMs);

        void ClearDataEnded();
    }
}
