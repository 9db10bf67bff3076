// Stand-in for the host's DataModels.IQualifiedDouble: a measured or set value with its resolution.
using System;

namespace Agilent.B1500.DataModels
{
    public interface IQualifiedDouble : ICloneable, IComparable
    {
        double Value { get; set; }

        double Resolution { get; }
    }
}
