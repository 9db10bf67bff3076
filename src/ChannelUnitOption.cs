/*
 * Immutable pair of an order number and a read-only list of model names. It is either given
 * directly or read from a setting reader entry. The reading constructor fills locals through Read
 * and only then sets the readonly fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Agilent.B1500.InterOpModels;
using Agilent.B1500.Transport;


namespace Agilent.B1500.Test.Methods.TracerTest
{
    public sealed class ChannelUnitOption
    {
        public readonly int Order;
        public readonly ReadOnlyCollection<string> Models;
        /// <summary>
        /// The default uses order -1 and no models.
        /// </summary>
        public ChannelUnitOption() : this(-1, new List<string>()) { }

        public ChannelUnitOption(int order, IList<string> models)
        {
            this.Order = order;
            // ReadOnlyCollection wraps the caller's list, so later changes to that list show
            // through Models.
            this.Models = new ReadOnlyCollection<string>(Typesafe.ThrowForNull(models));
        }

        public ChannelUnitOption(XferArgs<ISetReader, TracerSettingXferEntry.ChannelUnitOptionEntry> xfer)
        {
            // These defaults are overwritten by Read.
            int order = -1;
            List<string> models = new List<string>();
            Read(xfer, ref order, ref models);
            this.Order = order;
            this.Models = new ReadOnlyCollection<string>(models);
        }

        private static void Read(XferArgs<ISetReader, TracerSettingXferEntry.ChannelUnitOptionEntry> xfer, ref int order, ref List<string> models)
        {
            IElementReader<int> ordinal = null;
            xfer.IO.Get(xfer.Entry.Order.ToString(), ref ordinal);
            // The order is parsed as an int from the entry named by the Order key.
            order = ordinal.Read(new IntParser());

            ICollectionReader elements = null;
            xfer.IO.Get(xfer.Entry.Models.ToString(), ref elements);
            // The array is sized from ItemCount so Read fills exactly one slot per stored name.
            string[] values = new string[elements.ItemCount];
            elements.Read(new StringParser(), ref values);
            models.AddRange(values);
        }
    }
}
