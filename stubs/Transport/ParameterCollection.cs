// Stand-in for the host's list entry of a Transport parameter set: one repeated child element an item.
using System.Collections.Generic;
using System.Xml;

namespace Agilent.B1500.Transport
{
    public class ParameterCollection : ICollectionReader, ICollectionWriter
    {
        private const string ValueItemName = "Item";

        private readonly XmlElement element;

        internal ParameterCollection(XmlElement element) { this.element = element; }

        public int ItemCount { get { return this.Items().Count; } }

        public void Get(int index, ref ISetReader item)
        {
            List<XmlElement> items = this.Items();
            item = index >= 0 && index < items.Count ? new ParameterSet(items[index]) : null;
        }

        public void Read<T>(IParser<T> parser, ref T[] values)
        {
            List<XmlElement> items = this.Items();
            values = new T[items.Count];
            for (int i = 0; i < values.Length; i++) { values[i] = parser.Parse(items[i].InnerText); }
        }

        public void Get(string itemName, ref ISetWriter item) { item = new ParameterSet(ParameterSet.Append(this.element, itemName)); }

        public void Write<T>(ITextizer<T> textizer, T[] values)
        {
            foreach (T value in values) { ParameterSet.Append(this.element, ValueItemName).InnerText = textizer.Textize(value); }
        }

        private List<XmlElement> Items()
        {
            List<XmlElement> items = new List<XmlElement>();
            foreach (XmlNode node in this.element.ChildNodes)
            {
                if (node is XmlElement) { items.Add((XmlElement)node); }
            }
            return items;
        }
    }
}
