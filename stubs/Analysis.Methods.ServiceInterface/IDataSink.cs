// Stand-in for the host's Analysis.Methods.ServiceInterface.IDataSink: read access to the rows of
// a data stream.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Analysis.Methods.ServiceInterface
{
    public interface IDataSink
    {
        /// <summary>
        /// The number of columns.
        /// </summary>
        int Dimension { get; }

        /// <summary>
        /// The number of rows.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// The number of rows of one partition (one trace).
        /// </summary>
        int PartitionSize { get; }

        IDatumDescriptorSet Descriptors { get; }

        IQualifiedDouble[] this[int index] { get; }
    }
}
