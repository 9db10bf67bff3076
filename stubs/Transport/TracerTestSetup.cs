// Stand-in for the host's Transport.TracerTestSetup: the package of a tracer-test setup, a name
// and a parameter set, kept as an XML element.
using System.Xml;

namespace Agilent.B1500.Transport
{
    public class TracerTestSetup
    {
        internal const string ElementName = "TracerTestSetup";
        private const string NameAttribute = "name";

        private readonly XmlElement element;

        public TracerTestSetup(string name)
        {
            XmlDocument document = new XmlDocument();
            this.element = (XmlElement)document.AppendChild(document.CreateElement(ElementName));
            this.element.SetAttribute(NameAttribute, name);
        }

        internal TracerTestSetup(XmlElement element) { this.element = element; }

        public string Name { get { return this.element.GetAttribute(NameAttribute); } }

        public ParameterSet ParameterSet { get { return new ParameterSet(this.element); } }

        internal XmlElement Element { get { return this.element; } }
    }
}
