/*
 * Holds a scope's data choices, units, axis scales, range and auto-ranging flag in one cached
 * ServiceInterface.ScopeSetting, which is filled with defaults at construction. The interface
 * members wrap each access in lock (sync), while the public properties and the chainable Assign
 * methods use the cache without locking. Changing the datum, whether through the interface setter
 * or through Assign, runs the injected range predicate. That predicate can propose a new range and
 * unit for the datum.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public class ScopeSetting<TX, TY> : InstrumentalSetting, IScopeSetting<TX, TY>
    {
        /// <summary>
        /// Placeholder descriptors made from an empty name fill both axes until a datum or a data
        /// set is assigned.
        /// </summary>
        public static readonly IDescriptor EmptyDatum = CreateDescriptor(String.Empty);
        public static readonly IDescriptorSet EmptyData = CreateDescriptorSet(new[] { String.Empty });

        /// <summary>
        /// ranging decides the range and unit for a datum; cache holds every value this class
        /// exposes.
        /// </summary>
        private IRangePredicate<Sample<IDescriptor, IDescriptor>, TX, TY> ranging; private ServiceInterface.ScopeSetting<TX, TY> cache;

        public ScopeSetting(ISetupContext context) : this(context, new NullRangePredicate<Sample<IDescriptor, IDescriptor>, TX, TY>()) { }

        public ScopeSetting(ISetupContext context, IRangePredicate<Sample<IDescriptor, IDescriptor>, TX, TY> ranging) : base(context)
        {
            // MockUp fills the cache before any member can read it, so no getter sees an unset
            // field.
            this.ranging = Typesafe.ThrowForNull(ranging); MockUp(out cache);
        }

        /// <summary>
        /// Setting the datum here reruns the range predicate under the same lock, so the range and
        /// unit change together with the datum.
        /// </summary>
        Sample<IDescriptor, IDescriptor> IScopeSetting<TX, TY>.Datum { get { lock (sync) { return cache.Datum; } } set { lock (sync) { cache.Datum = Typesafe.ThrowForNull(value); PredicateRange(); } } }

        /// <summary>
        /// Read-only in public; assign a datum with Assign so that the predicate still runs.
        /// </summary>
        public Sample<IDescriptor, IDescriptor> Datum { get { return cache.Datum; } }

        Sample<IDescriptorSet, IDescriptorSet> IScopeSetting<TX, TY>.Data { get { lock (sync) { return cache.Data; } } }

        public Sample<IDescriptorSet, IDescriptorSet> Data { get { return cache.Data; } }

        Sample<PhysicalUnit, PhysicalUnit> IScopeSetting<TX, TY>.Unit { get { lock (sync) { return cache.Unit; } } }

        /// <summary>
        /// This setter takes no lock and does not rerun the predicate.
        /// </summary>
        public Sample<PhysicalUnit, PhysicalUnit> Unit { get { return cache.Unit; } set { cache.Unit = value; } }

        Sample<ScopeScale, ScopeScale> IScopeSetting<TX, TY>.Scale { get { lock (sync) { return cache.Scale; } } set { lock (sync) { cache.Scale = value; } } }

        public Sample<ScopeScale, ScopeScale> Scale { get { return cache.Scale; } }

        Range<TX, TY> IScopeSetting<TX, TY>.Range { get { lock (sync) { return cache.Range; } } set { lock (sync) { cache.Range = value; } } }

        public Range<TX, TY> Range { get { return cache.Range; } set { cache.Range = value; } }

        public bool AutoRanging { get { return cache.AutoRanging; } set { cache.AutoRanging = value; } }

        /// <summary>
        /// Same effect as the interface setter but without the lock; the datum is stored before
        /// PredicateRange reads it.
        /// </summary>
        public ScopeSetting<TX, TY> Assign(Sample<IDescriptor, IDescriptor> datum)
        {
            cache.Datum = Typesafe.ThrowForNull(datum); PredicateRange(); return this;
        }

        public ScopeSetting<TX, TY> Assign(Sample<IDescriptorSet, IDescriptorSet> data)
        {
            cache.Data = Typesafe.ThrowForNull(data); return this;
        }

        public ScopeSetting<TX, TY> Assign(Sample<PhysicalUnit, PhysicalUnit> unit)
        {
            cache.Unit = Typesafe.ThrowForNull(unit); return this;
        }

        public ScopeSetting<TX, TY> Assign(Sample<ScopeScale, ScopeScale> scale)
        {
            cache.Scale = Typesafe.ThrowForNull(scale); return this;
        }

        public ScopeSetting<TX, TY> Assign(Range<TX, TY> range)
        {
            cache.Range = range; return this;
        }

        public ScopeSetting<TX, TY> AssignAutoRanging(bool value)
        {
            cache.AutoRanging = value; return this;
        }

        protected override void CollectSetting(List<ICommandCache> commands)
        {
        }

        /// <summary>
        /// The predicate works on copies of range and unit passed by ref. When it returns true, the
        /// unit is always taken but the range only while AutoRanging is on, so a manually set range
        /// survives a datum change. When it returns false, nothing changes.
        /// </summary>
        private void PredicateRange()
        {
            Range<TX, TY> range = cache.Range;
            Sample<PhysicalUnit, PhysicalUnit> unit = cache.Unit;
            if (ranging.Predicate(cache.Datum, ref range, ref unit))
            {
                if (cache.AutoRanging) { cache.Range = range; } cache.Unit = unit;
            }
        }

        /// <summary>
        /// AutoRanging starts true, so the first datum assignment lets the predicate replace the
        /// default range.
        /// </summary>
        private static void MockUp(out ServiceInterface.ScopeSetting<TX, TY> cache)
        {
            cache = new ServiceInterface.ScopeSetting<TX, TY>();
            cache.Datum = new Sample<IDescriptor, IDescriptor>(EmptyDatum, EmptyDatum);
            cache.Data = new Sample<IDescriptorSet, IDescriptorSet>(EmptyData, EmptyData);
            cache.Unit = new Sample<PhysicalUnit, PhysicalUnit>(PhysicalUnit.None, PhysicalUnit.None);
            cache.Scale = new Sample<ScopeScale, ScopeScale>(ScopeScale.Linear, ScopeScale.Linear);
            cache.Range = new Range<TX, TY>();
            cache.AutoRanging = true;
        }
    }
}
