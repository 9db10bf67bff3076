/*
 * Converts between instrument sweep modes and text descriptors through one fixed table of four
 * pairs, built when the map is constructed. Both Map overloads scan the table in order, return the
 * first match and throw ArgumentException when nothing matches. Describe adds every descriptor to
 * a new set in table order.
 */
namespace Agilent.B1500.Test.Methods.TracerTest
{
    using SIM = Agilent.B1500.Instrumentation.Models;
    using System;
    using System.Collections.Generic;
    using DataModels;
    using TMSI = Agilent.B1500.Test.Methods.ServiceInterface;

    public class SweepModeDescriptorMap
    {
        /// <summary>
        /// A list of pairs, so one linear scan can search it by key or by value.
        /// </summary>
        private readonly List<KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>> map;

        public SweepModeDescriptorMap()
        {
            map = CreateMap();
        }

        public IDescriptor Map(SIM.AgB1500A.Intrinsics.SweepMode mode)
        {
            for (int i = 0; i < map.Count; ++i)
            {
                KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode> item = map[i];
                if (item.Value.Equals(mode))
                    return item.Key;
            }

            throw new ArgumentException();
        }

        public SIM.AgB1500A.Intrinsics.SweepMode Map(IDescriptor mode)
        {
            for (int i = 0; i < map.Count; ++i)
            {
                KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode> item = map[i];
                // Matching relies on the descriptor's Equals, so a separately built descriptor
                // with the same text matches only if Equals compares content.
                if (item.Key.Equals(mode))
                    return item.Value;
            }

            throw new ArgumentException();
        }

        public IDescriptorSet Describe()
        {
            DescriptorSet cc = new DescriptorSet();
            for (int i = 0; i < map.Count; ++i) cc.Add(map[i].Key);
            return cc;
        }

        /// <summary>
        /// Each call builds new Descriptor objects, so every map instance holds its own
        /// descriptors.
        /// </summary>
        private static List<KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>> CreateMap()
        {
            return new List<KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>>
            {
                new KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>(new Descriptor("LIN-SGL"), SIM.AgB1500A.Intrinsics.SweepMode.LinearSingle),
                new KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>(new Descriptor("LOG-SGL"), SIM.AgB1500A.Intrinsics.SweepMode.LogSingle),
                new KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>(new Descriptor("LIN-DBL"), SIM.AgB1500A.Intrinsics.SweepMode.LinearDouble),
                new KeyValuePair<IDescriptor, SIM.AgB1500A.Intrinsics.SweepMode>(new Descriptor("LOG-DBL"), SIM.AgB1500A.Intrinsics.SweepMode.LogDouble)
            };
        }
    }
}
