// Stand-in for the host's Test.Methods.TestDataStream: the rows of data a test produced, one value
// a column, cut into partitions (one a trace) of a fixed number of rows.
using System;
using System.Collections.Generic;
using Agilent.B1500.Analysis.Methods.ServiceInterface;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods
{
    public class TestDataStream : IDataSink
    {
        private readonly DatumDescriptorSet descriptors;
        private readonly int partitionSize;
        private readonly List<IQualifiedDouble[]> rows = new List<IQualifiedDouble[]>();
        private bool isSealed;

        /// <summary>
        /// An empty stream: no columns, no rows.
        /// </summary>
        public TestDataStream() : this(new DatumDescriptorSet(new DatumDescriptor[0]), 0) { }

        public TestDataStream(DatumDescriptorSet descriptors, int partitionSize)
        {
            if (descriptors == null) { throw new ArgumentNullException("descriptors"); }
            if (partitionSize < 0) { throw new ArgumentOutOfRangeException("partitionSize"); }
            this.descriptors = descriptors;
            this.partitionSize = partitionSize;
        }

        public IDataSink DataSink { get { return this; } }

        public int Dimension { get { return this.descriptors.Count; } }

        public int Count { get { return this.rows.Count; } }

        public int PartitionSize { get { return this.partitionSize; } }

        public IDatumDescriptorSet Descriptors { get { return this.descriptors; } }

        public IQualifiedDouble[] this[int index] { get { return (IQualifiedDouble[])this.rows[index].Clone(); } }

        /// <summary>
        /// Appends a copy of the row, which must hold one value a column; a sealed stream takes no rows.
        /// </summary>
        public void Write(IQualifiedDouble[] row)
        {
            if (this.isSealed) { throw new InvalidOperationException("The data stream is sealed."); }
            if (row == null || row.Length != this.Dimension) { throw new ArgumentException("A row must hold " + this.Dimension + " values.", "row"); }
            this.rows.Add((IQualifiedDouble[])row.Clone());
        }

        public void Seal() { this.isSealed = true; }
    }
}
