// Stand-in for the host's value entry of a Transport parameter set: the value's text in an element.
using System.Xml;

namespace Agilent.B1500.Transport
{
    public class ParameterElement<T> : IElementReader<T>, IElementWriter<T>
    {
        private readonly XmlElement element;

        internal ParameterElement(XmlElement element) { this.element = element; }

        public T Read(IParser<T> parser) { return parser.Parse(this.element.InnerText); }

        public void Write(ITextizer<T> textizer, T value) { this.element.InnerText = textizer.Textize(value); }
    }
}
