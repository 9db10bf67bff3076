// Stand-in for the host's parameter set of a Transport package: a named set of a parameter tree,
// kept as an XML element with one child element an entry.
using System.Xml;

namespace Agilent.B1500.Transport
{
    public class ParameterSet : ISetReader, ISetWriter
    {
        private readonly XmlElement element;

        internal ParameterSet(XmlElement element) { this.element = element; }

        public void Get(string name, ref ISetReader set)
        {
            XmlElement child = this.Find(name);
            set = child == null ? null : new ParameterSet(child);
        }

        public void Get<T>(string name, ref IElementReader<T> element)
        {
            XmlElement child = this.Find(name);
            element = child == null ? null : new ParameterElement<T>(child);
        }

        public void Get(string name, ref ICollectionReader collection)
        {
            XmlElement child = this.Find(name);
            collection = child == null ? null : new ParameterCollection(child);
        }

        public void Get(string name, ref ISetWriter set) { set = new ParameterSet(this.Open(name)); }

        public void Get<T>(string name, ref IElementWriter<T> element) { element = new ParameterElement<T>(this.Open(name)); }

        public void Get(string name, ref ICollectionWriter collection) { collection = new ParameterCollection(this.Open(name)); }

        /// <summary>
        /// Adds a child element named after the entry (names that are no XML names are encoded).
        /// </summary>
        internal static XmlElement Append(XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(XmlConvert.EncodeLocalName(name)));
        }

        private XmlElement Find(string name) { return this.element[XmlConvert.EncodeLocalName(name)]; }

        private XmlElement Open(string name) { return this.Find(name) ?? Append(this.element, name); }
    }
}
