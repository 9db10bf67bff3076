// Stand-in for the host's Transport.EnumParser: an enum member by its exact name.
using System;

namespace Agilent.B1500.Transport
{
    public class EnumParser<T> : IParser<T> where T : struct, Enum
    {
        /// <summary>
        /// Throws FormatException for a name (or number) the enum does not define.
        /// </summary>
        public T Parse(string value)
        {
            T result;
            if (!Enum.TryParse(value.Trim(), false, out result) || !Enum.IsDefined(result))
            {
                throw new FormatException("'" + value + "' is no member of " + typeof(T).Name + ".");
            }
            return result;
        }
    }
}
