/*
 * Contract for finding an extended sample from a given one, with a flag reporting whether one was
 * found.
 */
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IExtendedSampleFinder<T>
    {
        Boolean Found { get; }

        ServiceInterface.ExtendedSample<T> Find(ServiceInterface.ExtendedSample<T> sample);
    }
}
