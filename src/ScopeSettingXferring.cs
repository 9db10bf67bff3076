/*
 * Loads and stores a ScopeSetting<double, double> through a transfer reader or writer laid out as
 * nested named sections. The scope entry holds X data, Y data, X axis and Y axis sections plus an
 * auto-ranging element, and each axis section has its own range subsection. Read and Write walk
 * that layout in the same order. Each typed overload of the private Read or Write fetches one
 * named element and converts it with the parser or textizer for its type. Read gathers every value
 * in locals and applies them to the setting only at the end.
 */
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport;
using System.ComponentModel.Composition;
using System;

namespace Agilent.B1500.Test.Methods.TracerTest
{
    public static class ScopeSettingXferring
    {
        public static void Read(XferArgs<ISetReader, TracerSettingXferEntry.ScopeEntry> xfer, ref ScopeSetting<double, double> setting)
        {
            Sample<IDescriptor, IDescriptor> datum = setting.Datum;
            Sample<PhysicalUnit, PhysicalUnit> unit = setting.Unit;
            Sample<ScopeScale, ScopeScale> scale = setting.Scale;
            double xmin = setting.Range.Minimum.X, xmax = setting.Range.Maximum.X;
            // ranging keeps the current flag when the source yields no auto-ranging element.
            bool ranging = setting.AutoRanging;
            // Section readers are looked up by each entry's ToString name; x is reused for every
            // subsection below.
            ISetReader v = null; xfer.IO.Get(xfer.Entry.ToString(), ref v);
            ISetReader x = null; v.Get(xfer.Entry.XData.ToString(), ref x);
            datum.X = Read(x, xfer.Entry.XData.Identifier, datum.X);
            unit.X = Read(x, xfer.Entry.XData.Unit, unit.X);
            v.Get(xfer.Entry.YData.ToString(), ref x);
            datum.Y = Read(x, xfer.Entry.YData.Identifier, datum.Y);
            unit.Y = Read(x, xfer.Entry.YData.Unit, unit.Y);
            v.Get(xfer.Entry.XAxis.ToString(), ref x);
            scale.X = Read(x, xfer.Entry.XAxis.Scale, scale.X);
            // x is replaced by its own Range subsection, which is why the next section is fetched
            // from v again rather than from x.
            x.Get(xfer.Entry.XAxis.Range.ToString(), ref x);
            xmin = Read(x, xfer.Entry.XAxis.Range.InitialPoint, xmin);
            xmax = Read(x, xfer.Entry.XAxis.Range.TerminalPoint, xmax);
            v.Get(xfer.Entry.YAxis.ToString(), ref x);
            scale.Y = Read(x, xfer.Entry.YAxis.Scale, scale.Y);
            x.Get(xfer.Entry.YAxis.Range.ToString(), ref x);
            double ymin = setting.Range.Minimum.Y, ymax = setting.Range.Maximum.Y;
            ymin = Read(x, xfer.Entry.YAxis.Range.InitialPoint, ymin);
            ymax = Read(x, xfer.Entry.YAxis.Range.TerminalPoint, ymax);
            IElementReader<bool> auto = null; v.Get(xfer.Entry.AutoRanging.ToString(), ref auto); if (auto != null) { ranging = auto.Read(new BoolParser()); }
            // Assigning the datum first runs the range predicate; the unit, scale, range and flag
            // assigned after it overwrite whatever the predicate chose, so the loaded values take
            // precedence.
            setting.Assign(datum);
            setting.Assign(unit);
            setting.Assign(scale);
            // The minimum sample pairs the two initial points, and the maximum sample pairs the
            // two terminal points.
            setting.Assign(new Range<double, double>(new Sample<double, double>(xmin, ymin), new Sample<double, double>(xmax, ymax)));
            setting.AssignAutoRanging(ranging);
        }

        /// <summary>
        /// Writes the same sections in the order Read expects, and always emits the auto-ranging
        /// flag.
        /// </summary>
        public static void Write(XferArgs<ISetWriter, TracerSettingXferEntry.ScopeEntry> xfer, ScopeSetting<double, double> setting)
        {
            ISetWriter v = null; xfer.IO.Get(xfer.Entry.ToString(), ref v);
            ISetWriter x = null;
            v.Get(xfer.Entry.XData.ToString(), ref x); Write(x, xfer.Entry.XData.Identifier, setting.Datum.X);
                                                       Write(x, xfer.Entry.XData.Unit, setting.Unit.X);
            v.Get(xfer.Entry.YData.ToString(), ref x); Write(x, xfer.Entry.YData.Identifier, setting.Datum.Y);
                                                       Write(x, xfer.Entry.YData.Unit, setting.Unit.Y);
            v.Get(xfer.Entry.XAxis.ToString(), ref x); Write(x, xfer.Entry.XAxis.Scale, setting.Scale.X);
            // As in Read, x steps into the Range subsection, and the Y axis section is fetched
            // from v again afterwards.
            x.Get(xfer.Entry.XAxis.Range.ToString(), ref x); Write(x, xfer.Entry.XAxis.Range.InitialPoint, setting.Range.Minimum.X);
                                                             Write(x, xfer.Entry.XAxis.Range.TerminalPoint, setting.Range.Maximum.X);
            v.Get(xfer.Entry.YAxis.ToString(), ref x); Write(x, xfer.Entry.YAxis.Scale, setting.Scale.Y);
            x.Get(xfer.Entry.YAxis.Range.ToString(), ref x); Write(x, xfer.Entry.YAxis.Range.InitialPoint, setting.Range.Minimum.Y);
                                                             Write(x, xfer.Entry.YAxis.Range.TerminalPoint, setting.Range.Maximum.Y);
            IElementWriter<bool> auto = null; v.Get(xfer.Entry.AutoRanging.ToString(), ref auto); auto.Write(new BoolTextizer(), setting.AutoRanging);
        }

        /// <summary>
        /// The Read overloads are chosen by the type of their third argument, so the type of the
        /// caller's field decides which parser runs on the named element.
        /// </summary>
        private static IDescriptor Read(ISetReader reader, UnitaryXferEntry entry, IDescriptor value)
        {
            IElementReader<IDescriptor> read = null;
            reader.Get(entry.ToString(), ref read);
            return read.Read(new DescriptorNameParser());
        }

        private static PhysicalUnit Read(ISetReader reader, UnitaryXferEntry entry, PhysicalUnit value)
        {
            IElementReader<PhysicalUnit> read = null;
            reader.Get(entry.ToString(), ref read);
            return read.Read(new PhysicalUnitParser());
        }

        private static ScopeScale Read(ISetReader reader, UnitaryXferEntry entry, ScopeScale value)
        {
            IElementReader<ScopeScale> read = null;
            reader.Get(entry.ToString(), ref read);
            return read.Read(new EnumParser<ScopeScale>());
        }

        private static double Read(ISetReader reader, UnitaryXferEntry entry, double value)
        {
            IElementReader<double> read = null;
            reader.Get(entry.ToString(), ref read);
            return read.Read(new DoubleParser());
        }

        /// <summary>
        /// Each Write overload mirrors the matching Read, pairing a textizer with the parser that
        /// Read uses for that type.
        /// </summary>
        private static void Write(ISetWriter writer, UnitaryXferEntry entry, IDescriptor value)
        {
            IElementWriter<IDescriptor> write = null;
            writer.Get(entry.ToString(), ref write);
            write.Write(new DescriptorNameTextizer(), value);
        }

        private static void Write(ISetWriter writer, UnitaryXferEntry entry, PhysicalUnit value)
        {
            IElementWriter<PhysicalUnit> write = null;
            writer.Get(entry.ToString(), ref write);
            write.Write(new PhysicalUnitTextizer(), value);
        }

        private static void Write(ISetWriter writer, UnitaryXferEntry entry, ScopeScale value)
        {
            IElementWriter<ScopeScale> write = null;
            writer.Get(entry.ToString(), ref write);
            write.Write(new EnumTextizer<ScopeScale>(), value);
        }

        private static void Write(ISetWriter writer, UnitaryXferEntry entry, double value)
        {
            IElementWriter<double> write = null;
            writer.Get(entry.ToString(), ref write);
            write.Write(new DoubleTextizer(), value);
        }
    }
}
