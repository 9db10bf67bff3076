// Stand-in for the host's InterOpModels.AutoMarshalByRefObject: the base of objects handed across
// the host's process boundary; in one process it is a plain object.
using System;

namespace Agilent.B1500.InterOpModels
{
    public abstract class AutoMarshalByRefObject : MarshalByRefObject
    {
    }
}
