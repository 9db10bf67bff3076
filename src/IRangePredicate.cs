/*
 * Contract for a keyed test that returns a bool and may rewrite the range and unit pair it gets by
 * reference.
 */
using System;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface IRangePredicate<TKey, TX, TY>
    {
        bool Predicate(TKey key, ref ServiceInterface.Range<TX, TY> range, ref ServiceInterface.Sample<PhysicalUnit, PhysicalUnit> unit);
    }
}
