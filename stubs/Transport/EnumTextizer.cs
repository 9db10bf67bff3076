// Stand-in for the host's Transport.EnumTextizer: an enum member by its name.
using System;

namespace Agilent.B1500.Transport
{
    public class EnumTextizer<T> : ITextizer<T> where T : struct, Enum
    {
        public string Textize(T value) { return value.ToString(); }
    }
}
