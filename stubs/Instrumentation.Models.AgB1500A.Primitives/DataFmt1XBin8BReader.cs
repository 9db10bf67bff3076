// Stand-in for the instrument layer's DataFmt1XBin8BReader: reads measured rows from the control
// unit, one column per decoder.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives
{
    public class DataFmt1XBin8BReader
    {
        private readonly IControlUnitIO cuio;
        private readonly ChannelDataDecoder[] decoders;

        public DataFmt1XBin8BReader(IControlUnitIO cuio, ChannelDataDecoder[] decoders)
        {
            this.cuio = cuio;
            this.decoders = (ChannelDataDecoder[])decoders.Clone();
        }

        /// <summary>
        /// Lets the next Read go on past the end of the data block read last.
        /// </summary>
        public void ClearDataEnded() { this.cuio.ClearDataEnded(); }

        /// <summary>
        /// Fills buffer[offset], buffer[offset + 1], ... (column k from decoder k) with the rows of
        /// the next data block, up to the end of the buffer or of the block, waiting at most
        /// timeoutMs for the block. Returns the number of columns filled per row (the decoder
        /// count), or 0 when no row came.
        /// </summary>
        public int Read(int timeoutMs, IQualifiedDouble[][] buffer, int offset)
        {
            double[][] rows = this.cuio.ReadRows(this.decoders, buffer.Length - offset, timeoutMs);
            for (int i = 0; i < rows.Length; i++)
            {
                for (int k = 0; k < this.decoders.Length; k++)
                {
                    buffer[offset + i][k] = new FullScaleQualifiedDouble(rows[i][k]);
                }
            }
            return rows.Length == 0 ? 0 : this.decoders.Length;
        }
    }
}
