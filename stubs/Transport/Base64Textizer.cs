// Stand-in for the host's Transport.Base64Textizer: bytes as Base64 text.
using System;

namespace Agilent.B1500.Transport
{
    public class Base64Textizer : ITextizer<byte[]>
    {
        public string Textize(byte[] value) { return Convert.ToBase64String(value); }
    }
}
