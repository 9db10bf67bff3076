/*
 * Tests that values written into a tracer setup's settings tree survive a save to a stream and a
 * load, and how reading copes with missing or malformed entries. The helpers wrap a tracer setup
 * in a TestSetup package, save it to memory and load it back. They also write or read the
 * channel-unit options subtree by the names of the shared Entry. The last test depends on a static
 * module store, so its first half must run before anything stores a module.
 */
using System;
using System.IO;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;
using Operation = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ArithmeticBinomialOperation;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class SettingsTreeTests
    {
        /// <summary>
        /// One entry tree shared by every test, so writers and readers resolve to the same node
        /// names.
        /// </summary>
        private static readonly IvTracerSettingXferEntry Entry = new IvTracerSettingXferEntry();
        private static readonly TracerSettingXferEntry.ChannelUnitOptionEntry Options = Entry.Channel.Assignment.Options;

        /// <summary>
        /// Saves the setup inside a package named Diode to memory and loads it back, returning the
        /// loaded parameter set.
        /// </summary>
        private static ParameterSet SaveAndLoad(Transport.TracerTestSetup package)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new Transport.TestSetup("Diode", package).Save(stream);
                // Rewinding is needed, or Load would start reading at the end of what Save wrote.
                stream.Position = 0;
                Transport.TracerTestSetup loaded = null;
                // GetSetup fills loaded by ref with the tracer setup found in the package.
                Transport.TestSetup.Load(stream).GetSetup(ref loaded);
                return loaded.ParameterSet;
            }
        }

        /// <summary>
        /// Writes text as a string leaf named by the entry's string form.
        /// </summary>
        private static void WriteLeaf(ISetWriter set, XferEntry entry, string text)
        {
            IElementWriter<string> leaf = null;
            set.Get(entry.ToString(), ref leaf);
            leaf.Write(new StringTextizer(), text);
        }

        /// <summary>
        /// Writes the options subtree: its order as plain text and its model names as a string
        /// collection.
        /// </summary>
        private static void WriteOptions(ISetWriter root, string order, params string[] models)
        {
            ISetWriter options = null;
            root.Get(Options.ToString(), ref options);
            WriteLeaf(options, Options.Order, order);
            ICollectionWriter list = null;
            options.Get(Options.Models.ToString(), ref list);
            list.Write(new StringTextizer(), models);
        }

        /// <summary>
        /// Parses the options subtree into a ChannelUnitOption, which turns the order text into a
        /// number.
        /// </summary>
        private static ChannelUnitOption ReadOptions(ISetReader root)
        {
            ISetReader options = null;
            root.Get(Options.ToString(), ref options);
            return new ChannelUnitOption(Xfer.Argue(options, Options));
        }

        /// <summary>
        /// Joins every field of an operation so that two operations compare as one string.
        /// </summary>
        private static string Text(Operation op)
        {
            return string.Join(" ", op.ID, op.Unit, op.Arithmetic, op.Lhs, op.Rhs, op.Enabled);
        }

        [Fact]
        public void ASettingsTreeSavedInAPackageReadsBackEveryValue()
        {
            Transport.TracerTestSetup package = new Transport.TracerTestSetup("I/V Trace");
            WriteOptions(package.ParameterSet, "2", "SMU-A", "SMU-B");
            // Traits go in as raw bytes, including 0 and 255 at the ends of the byte range.
            DirectSamplingXferring.Write(Xfer.Argue((ISetWriter)package.ParameterSet, Entry.Sampling), new byte[] { 0, 7, 255 });
            ArithmeticOperationSetting written = new ArithmeticOperationSetting(new SimulatedMainframe());
            IArithmeticOperationSetting ops = written;
            // Each operation gets distinct values: IDs R0 upward, units alternating V/A and A,
            // arithmetic taken from i % 4, and every odd one enabled; op is assigned back through
            // the indexer so the setting keeps it.
            for (int i = 0; i < ops.Count; i++)
            {
                Operation op = ops[i];
                op.ID = "R" + i;
                op.Unit = PhysicalUnit.Parse(i % 2 == 0 ? "V/A" : "A");
                op.Arithmetic = (Operation.Arithmetics)(i % 4);
                op.Lhs = "V" + i;
                op.Rhs = (i + 1) + "m";
                op.Enabled = i % 2 == 1;
                ops[i] = op;
            }
            written.Write(Xfer.Argue((ISetWriter)package.ParameterSet, Entry.Arithmetics));

            ParameterSet loaded = SaveAndLoad(package);
            ChannelUnitOption option = ReadOptions(loaded);
            // The order text 2 comes back as the number 2.
            Assert.Equal(2, option.Order);
            Assert.Equal(new[] { "SMU-A", "SMU-B" }, option.Models);
            byte[] traits = null;
            DirectSamplingXferring.Read(Xfer.Argue((ISetReader)loaded, Entry.Sampling), ref traits);
            Assert.Equal(new byte[] { 0, 7, 255 }, traits);
            ArithmeticOperationSetting read = new ArithmeticOperationSetting(new SimulatedMainframe());
            read.Read(Xfer.Argue((ISetReader)loaded, Entry.Arithmetics));
            // The first six operations must match field for field.
            for (int i = 0; i < 6; i++) Assert.Equal(Text(ops[i]), Text(((IArithmeticOperationSetting)read)[i]));
        }

        [Fact]
        public void MissingEntriesKeepTheValueAndMalformedOnesEmptyOrThrow()
        {
            Transport.TracerTestSetup package = new Transport.TracerTestSetup("I/V Trace");
            // The order 2x is not a number, so reading the options throws FormatException.
            WriteOptions(package.ParameterSet, "2x", "SMU-A");
            ParameterSet loaded = SaveAndLoad(package);
            Assert.Throws<FormatException>(() => ReadOptions(loaded));

            // The loaded tree holds no sampling entry, so Read leaves traits at its prior value.
            byte[] traits = { 1, 2 };
            DirectSamplingXferring.Read(Xfer.Argue((ISetReader)loaded, Entry.Sampling), ref traits);
            Assert.Equal(new byte[] { 1, 2 }, traits);
            ArithmeticOperationSetting setting = new ArithmeticOperationSetting(new SimulatedMainframe());
            setting.Read(Xfer.Argue((ISetReader)loaded, Entry.Arithmetics));
            // With no arithmetic entry either, the operations keep the IDs they were built with;
            // the sixth is OP6.
            Assert.Equal("OP6", setting[5].ID);

            // The sampling node is written into the original setup, which is then saved and loaded
            // again.
            ISetWriter sampling = null;
            package.ParameterSet.Get(Entry.Sampling.ToString(), ref sampling);
            // Traits text that isn't valid Base64 reads back as an empty array instead of keeping
            // the old one.
            WriteLeaf(sampling, Entry.Sampling.Traits, "no base64!");
            DirectSamplingXferring.Read(Xfer.Argue((ISetReader)SaveAndLoad(package), Entry.Sampling), ref traits);
            Assert.Empty(traits);
        }

        [Fact]
        public void TheTraitsSingletonIsTheStoredModuleOrElseAFreshOne()
        {
            // The module store is static: the case with none stored must run first.
            SerializableTraits fresh = SerializableTraits.RecallSingleton();
            // With nothing stored, each recall builds a new instance whose GraphicTraits is null.
            Assert.Null(fresh.GraphicTraits);
            Assert.NotSame(fresh, SerializableTraits.RecallSingleton());

            SerializableTraits stored = new SerializableTraits();
            stored.GraphicTraits = new byte[] { 9 };
            // Once a module is stored, recall returns that same instance with its traits.
            FunctionModule.StoreDefaultModuleInstance(stored);
            Assert.Same(stored, SerializableTraits.RecallSingleton());
            Assert.Equal(new byte[] { 9 }, SerializableTraits.RecallSingleton().GraphicTraits);
        }
    }
}
