// Stand-in for the host's Transport helpers that open an entry with an out argument, as
// ISetReader.Get/ISetWriter.Get do with a ref one.
namespace Agilent.B1500.Transport
{
    public static class SetAccessExtensions
    {
        public static void Get(this ISetReader reader, string name, out ISetReader set) { set = null; reader.Get(name, ref set); }

        public static void Get<T>(this ISetReader reader, string name, out IElementReader<T> element) { element = null; reader.Get(name, ref element); }

        public static void Get(this ISetWriter writer, string name, out ISetWriter set) { set = null; writer.Get(name, ref set); }

        public static void Get<T>(this ISetWriter writer, string name, out IElementWriter<T> element) { element = null; writer.Get(name, ref element); }
    }
}
