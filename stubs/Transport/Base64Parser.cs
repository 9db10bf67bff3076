// Stand-in for the host's Transport.Base64Parser: bytes from Base64 text.
using System;

namespace Agilent.B1500.Transport
{
    public class Base64Parser : IParser<byte[]>
    {
        public byte[] Parse(string value) { return Convert.FromBase64String(value); }
    }
}
