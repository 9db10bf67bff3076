/*
 * Declares two surrogate contracts that react to changes in an SMU channel configuration or in a
 * single assignment: swaps of unit, name, mode or function, and insertion, removal, movement and
 * alignment. The class ties an assignment to the channel setting that drives its unit. Its Assign
 * calls write only to the assignment, so a unit change must be followed by SyncUnitAssignment to
 * move the setting onto the mapped unit. Collect turns the requested data names into a decoder
 * entry and an optional generator through the setting's data selector.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.Library;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public interface ISmuChannelConfigurationSurrogate

    {

        bool Aligned { get; }

        void Align(List<SmuDescriptor> order);

        void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);


        void ActForDataNameSwap(String assigned, String released);

        void ActForModeSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputMode released);
        void ActForFunctionSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputFunction released);

        void ActForFunctionSwap(SmuChannelAssignment assigned, SmuChannelAssignment replaced);

        void ActForInsertion(int index, SmuChannelAssignment added);

        void ActForRemoval(SmuChannelAssignment removed);


        void ActForMovement(int from, int to);

    }

    public interface ISmuChannelAssignmentSurrogate

    {

        void ActForUnitSwap(SmuChannelAssignment assigned, SmuDescriptor released);


        void ActForVNameSwap(SmuChannelAssignment assigned, String released);
        void ActForINameSwap(SmuChannelAssignment assigned, String released);


        void ActForModeSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputMode released);
        void ActForFunctionSwap(SmuChannelAssignment assigned, ServiceInterface.SmuOutputFunction released);
    }
}

namespace Agilent.B1500.Test.Methods.TracerTest
{
    using System.Collections.Specialized;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
    using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
    using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
    using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

    /// <summary>
    /// Binds a channel assignment to the setting that drives its unit. The null channel setting
    /// stands for a function no channel has.
    /// </summary>
    public class SmuChannelSetting : ISmuChannelUnitSetting
    {
        /// <summary>
        /// The shared null instance has no assignment, so IsNull reads true and Collect returns at
        /// once. Members that read through the assignment, such as Unit, OutputMode and
        /// OutputFunction, need a non-null one, so check IsNull first.
        /// </summary>
        public static readonly ISmuChannelUnitSetting Null = new SmuChannelSetting(null, null, null);

        private readonly ISetupContext context;
        private readonly SmuChannelAssignment assignment;
        private readonly ChannelSetting<Smu> setting;

        public SmuChannelSetting(ISetupContext context, SmuChannelAssignment assignment, ChannelSetting<Smu> setting)
        {
            this.context = context;
            this.assignment = assignment;
            this.setting = setting;
        }

        /// <summary>
        /// Only the assignment decides nullness, and Null is built with all three arguments null.
        /// </summary>
        public bool IsNull { get { return this.assignment == null; } }

        public SmuChannelAssignment Assignment { get { return this.assignment; } }

        public ChannelSetting<Smu> Setting { get { return this.setting; } }

        public SmuDescriptor Unit { get { return this.assignment.Unit; } }

        /// <summary>
        /// The output order lives on the channel setting, not on the assignment, so the setting
        /// must implement ISmuDataSelector or the cast throws InvalidCastException.
        /// </summary>
        public int OutputOrder { get { return ((ISmuDataSelector)this.setting).OutputOrder; } }

        public SmuOutputMode OutputMode { get { return this.assignment.Mode; } }

        public SmuOutputFunction OutputFunction { get { return this.assignment.Function; } }

        /// <summary>
        /// This changes only the assignment's unit, and the channel setting stays on its old unit
        /// until SyncUnitAssignment runs. It returns this so that calls can be chained.
        /// </summary>
        public ISmuChannelUnitSetting Assign(SmuDescriptor unit) { this.assignment.Unit = unit; return this; }

        /// <summary>
        /// Moves the setting to the unit the assignment names.
        /// </summary>
        public ISmuChannelUnitSetting SyncUnitAssignment() { this.setting.Assign(this.context.Configuration.Map[this.assignment.Unit]); return this; }

        /// <summary>
        /// Writes through the same selector cast that the OutputOrder getter reads through.
        /// </summary>
        public ISmuChannelUnitSetting AssignOutputOrder(int value) { ((ISmuDataSelector)this.setting).OutputOrder = value; return this; }

        /// <summary>
        /// As with Assign(unit), only the assignment changes here, and the channel setting is left
        /// as it is.
        /// </summary>
        public ISmuChannelUnitSetting Assign(SmuOutputMode outputMode) { this.assignment.Mode = outputMode; return this; }

        /// <summary>
        /// Asks the channel for the data among those named that are its voltage or current.
        /// </summary>
        public void Collect(StringCollection data, List<KeyValuePair<Channel, ChannelDataDecoder[]>> decoderEntries, List<ChannelDataGenerator> generators)
        {
            // The null setting selects nothing and adds nothing to either list.
            if (this.IsNull) return;
            ISmuDataSelector selector = (ISmuDataSelector)this.setting;
            // Membership of the names picks the selection. If both are present, voltage and
            // current are selected together, and if only one is present, just that one. If neither
            // is present, both lists are left untouched. For example, data holding only VName
            // leads to SelectV.
            bool v = data.Contains(this.assignment.VName), i = data.Contains(this.assignment.IName);
            Channel channel;
            ChannelDataDecoder[] decoders;
            ChannelDataGenerator generator;
            if (v && i) selector.SelectVI(new DatumDescriptor(this.assignment.VName), new DatumDescriptor(this.assignment.IName), out channel, out decoders, out generator);
            else if (v) selector.SelectV(new DatumDescriptor(this.assignment.VName), out channel, out decoders, out generator);
            else if (i) selector.SelectI(new DatumDescriptor(this.assignment.IName), out channel, out decoders, out generator);
            else return;
            // Each matching channel adds one decoder entry, and a generator is added only when the
            // selector produced one.
            decoderEntries.Add(new KeyValuePair<Channel, ChannelDataDecoder[]>(channel, decoders));
            if (generator != null) generators.Add(generator);
        }
    }
}
