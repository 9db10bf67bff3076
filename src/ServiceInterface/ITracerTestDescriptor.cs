using System;

namespace Agilent.B1500.Test.Methods.TracerTest.ServiceInterface
{
    /// <summary>
    /// A tracer test a catalog offers; descriptors compare by name.
    /// </summary>
    public interface ITracerTestDescriptor : ICloneable, IComparable
    {
        string Name { get; }

        string Description { get; }

        string Tag { get; }

        ITracerTestProfile Profile { get; }
    }
}
