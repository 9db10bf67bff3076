// Stand-in for the instrument layer's command base: value equality over the public properties,
// a memberwise clone and a text form such as "WNX Ch1,Voltage,0,0,1,0.001,0,1".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public abstract class AsciiCommand : ICommand
    {
        public object Clone() { return this.MemberwiseClone(); }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == this.GetType() && this.Values().SequenceEqual(((AsciiCommand)obj).Values());
        }

        public override int GetHashCode() { return this.GetType().GetHashCode(); }

        public override string ToString()
        {
            string parameters = string.Join(",", this.Values().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            return (this.GetType().Name.ToUpperInvariant() + " " + parameters).TrimEnd();
        }

        private object[] Values()
        {
            return this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.MetadataToken).Select(p => p.GetValue(this)).ToArray();
        }
    }
}
