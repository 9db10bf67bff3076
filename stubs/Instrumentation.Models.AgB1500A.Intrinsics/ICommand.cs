// Stand-in for the instrument layer's ICommand: one instrument command, cloneable and equal to
// another command of the same kind with the same parameters.
using System;

namespace Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics
{
    public interface ICommand : ICloneable
    {
    }
}
