/*
 * Contract for finding an X/Y sample from a given one, with a flag reporting whether one was
 * found.
 */
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface ISampleFinder<TX, TY>
    {
        Boolean Found { get; }

        ServiceInterface.Sample<TX, TY> Find(ServiceInterface.Sample<TX, TY> sample);
    }
}
