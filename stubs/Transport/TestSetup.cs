// Stand-in for the host's Transport.TestSetup: the envelope a setup is stored and exchanged in, a
// title and a package, saved as XML (<TestSetup title="..."><TracerTestSetup name="...">...).
using System.IO;
using System.Xml;

namespace Agilent.B1500.Transport
{
    public class TestSetup
    {
        private const string ElementName = "TestSetup";
        private const string TitleAttribute = "title";

        private readonly string title;
        private readonly TracerTestSetup setup;

        public TestSetup(string title, TracerTestSetup setup)
        {
            this.title = title;
            this.setup = setup;
        }

        public string Title { get { return this.title; } }

        /// <summary>
        /// Gives null when the envelope holds another kind of setup.
        /// </summary>
        public void GetSetup(ref TracerTestSetup setup) { setup = this.setup; }

        /// <summary>
        /// Writes the envelope as XML; the stream stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement(ElementName));
            if (this.title != null) { root.SetAttribute(TitleAttribute, this.title); }
            if (this.setup != null) { root.AppendChild(document.ImportNode(this.setup.Element, true)); }
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true })) { document.Save(writer); }
        }

        /// <summary>
        /// Reads an envelope written by Save; throws XmlException for broken XML or another root.
        /// </summary>
        public static TestSetup Load(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(stream)) { document.Load(reader); }
            XmlElement root = document.DocumentElement;
            if (root.Name != ElementName) { throw new XmlException("'" + root.Name + "' is not a test setup envelope."); }
            XmlElement setup = root[TracerTestSetup.ElementName];
            return new TestSetup(root.HasAttribute(TitleAttribute) ? root.GetAttribute(TitleAttribute) : null, setup == null ? null : new TracerTestSetup(setup));
        }
    }
}
