/*
 * Checks the I/V trace test as the host reaches it: through IvTracerTestCatalog, through the
 * profile that names a setup, and through the Transport envelope a setup is exported to and
 * imported from. Configure sets up an IvTracer and Describe reads the same settings back as text,
 * so setups are compared by that text. With that pair the tests show that export and import,
 * saving and loading the XML, PackageIO and Clone each carry a configured setup over whole. Save
 * turns an envelope into the bytes of its XML, which the tests load back or compare as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Agilent.B1500.Transport.ServiceInterface;
using Xunit;
using Envelope = Agilent.B1500.Transport.TestSetup;
using Package = Agilent.B1500.Transport.TracerTestSetup;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class CatalogAndSetupTests
    {
        [Fact]
        public void TheCatalogOffersTheIvTraceTestWhoseSetupsAreNamedAfterIt()
        {
            IvTracerTestCatalog catalog = new IvTracerTestCatalog();
            ITracerTestCatalog tests = catalog;
            // The catalog lists a single test; its profile must supply a real image as the icon.
            Assert.Equal(1, tests.Count);
            Assert.Equal(new[] { "I/V Trace", "I/V Trace Measurement using SMU(s)" }, new[] { tests[0].Name, tests[0].Description });
            Assert.True(tests[0].Profile.Icon.Width > 0);
            Assert.Equal(0, catalog.IndexOf(tests[0]));

            // A new setup's profile starts with the test's own name and description.
            TracerTestSetup setup = catalog[0].CreateSetup();
            TracerTestSetupProfile profile = setup.Profile;
            Assert.Equal(new[] { "I/V Trace", "I/V Trace Measurement using SMU(s)" }, new[] { profile.Name, profile.Description });
            // The name is stored trimmed, as the "Diode" in the next assert shows.
            profile.Name = "  Diode  ";
            profile.Description = "forward";
            Envelope envelope;
            setup.Export(out envelope);
            Package package = null;
            envelope.GetSetup(ref package);
            // The envelope's title is the setup's name, while the package keeps the test's name. A
            // package named after another test gives null from ImportSetup, as a later test shows.
            Assert.Equal(new[] { "Diode", "forward", "Diode", "I/V Trace" }, new[] { profile.Name, profile.Description, envelope.Title, package.Name });
            // Clearing the name falls back to the test's name; clearing the description leaves it
            // empty.
            profile.Name = null;
            profile.Description = null;
            Assert.Equal(new[] { "I/V Trace", "" }, new[] { profile.Name, profile.Description });
            // Through the service interface a name of blanks is refused with ArgumentException,
            // while null still restores the default.
            ITracerTestSetupProfile service = profile;
            Assert.Throws<ArgumentException>(() => service.Name = "  ");
            service.Name = null;
            Assert.Equal("I/V Trace", service.Name);
        }

        [Fact]
        public void AnExportedSetupComesBackWholeThroughTheCatalogTheXmlAndImport()
        {
            IvTracerTestSetup setup = new IvTracerTestSetup(new SimulatedMainframe());
            Configure(setup.Tracer);
            setup.Profile.Name = "Custom";
            // expected is the reference text every copy must reproduce, and the three Contains
            // checks pin its format. For example, SMU4's pulse line is delay 0.5e-3 + 3 * 0.1e-3 =
            // 0.0008, duration 0.002 and base 3 * 0.1 = 0.3.
            string expected = Describe(setup.Tracer);
            Assert.Contains("primary: -1 3 0.02 0.05", expected);
            Assert.Contains("pulse: 0.0008 0.002 0.3", expected);
            Assert.Contains("common: 0.01 0.001 0.02 0.0002 0.0001 False", expected);
            Envelope envelope;
            setup.Export(out envelope);
            IvTracerTestCatalog catalog = new IvTracerTestCatalog();

            // Two routes through the catalog: the envelope object itself, and the envelope after a
            // round trip through its XML bytes. The direct Import below is the third route.
            List<TracerTestSetup> imported = new List<TracerTestSetup> { catalog.ImportSetup(envelope), catalog.ImportSetup(Envelope.Load(new MemoryStream(Save(envelope)))) };
            IvTracerTestSetup direct = new IvTracerTestSetup(new SimulatedMainframe());
            direct.Import(envelope); // the provider used Import(name, package)
            imported.Add(direct);
            // ImportSetup must give an IvTracerTestSetup, or the cast throws; each copy must carry
            // the name and every described setting.
            foreach (TracerTestSetup x in imported) Assert.Equal("Custom\n" + expected, x.Profile.Name + "\n" + Describe(((IvTracerTestSetup)x).Tracer));
            // The imported setup exports the same envelope.
            Envelope again;
            imported[1].Export(out again);
            // Exporting the copy loaded from XML must give the very same XML text, so one round
            // trip loses and reorders nothing.
            Assert.Equal(Encoding.UTF8.GetString(Save(envelope)), Encoding.UTF8.GetString(Save(again)));
        }

        [Fact]
        public void AForeignPackageGivesNullAndABrokenOneFailsTheImport()
        {
            IvTracerTestCatalog catalog = new IvTracerTestCatalog();
            // The catalog gives null, not an error, for a package of another test and for an
            // envelope without a package.
            Assert.Null(catalog.ImportSetup(new Envelope("C-V", new Package("C/V Trace"))));
            Assert.Null(catalog.ImportSetup(new Envelope("empty", null)));

            Envelope envelope;
            new IvTracerTestSetup(new SimulatedMainframe()).Export(out envelope);
            string xml = Encoding.UTF8.GetString(Save(envelope));
            // The replacement works only because a default setup exports a step count of 1 as that
            // exact element. If nothing matched, the import would succeed and the assert fail. The
            // XML stays well formed, so Load passes and only the import, which parses the count,
            // fails.
            Envelope broken = Envelope.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml.Replace("<NumberOfSteps>1</NumberOfSteps>", "<NumberOfSteps>many</NumberOfSteps>"))));
            Assert.Throws<PackageImportFailureException>(() => catalog.ImportSetup(broken));
            IvTracerTestSetup setup = new IvTracerTestSetup(new SimulatedMainframe());
            Assert.Throws<PackageImportFailureException>(() => setup.Import(broken));
            // Unlike the catalog, a setup's own Import treats an envelope without a package as a
            // failure.
            Assert.Throws<PackageImportFailureException>(() => setup.Import(new Envelope("none", null)));
        }

        [Fact]
        public void PackageBytesAndACloneCarryTheSettingsAndTheCloneStandsAlone()
        {
            IvTracerTestSetup setup = new IvTracerTestSetup(new SimulatedMainframe());
            Configure(setup.Tracer);
            setup.Profile.Name = "Custom";
            string expected = Describe(setup.Tracer);

            IvTracerTestSetup other = new IvTracerTestSetup(new SimulatedMainframe());
            // Handing over PackageIO alone must carry the name and all described settings to
            // another setup.
            other.PackageIO = setup.PackageIO;
            IvTracerTestSetup clone = (IvTracerTestSetup)setup.Clone();
            foreach (IvTracerTestSetup x in new[] { other, clone }) Assert.Equal("Custom\n" + expected, x.Profile.Name + "\n" + Describe(x.Tracer));
            // These are changes of several kinds on the clone: its name, a sweep value, removing a
            // channel's assignment and a channel's mode. They must leave the original untouched,
            // so Clone shares no changeable part with it. NotEqual shows that the changes did take
            // effect.
            clone.Profile.Name = "Copy";
            clone.Tracer.PrimarySweep.NumberOfSteps = 5;
            clone.Tracer.Remove(clone.Tracer.Channels[3].Assignment);
            clone.Tracer.Channels[0].Assignment.Mode = SmuOutputMode.V;
            Assert.Equal("Custom", setup.Profile.Name);
            Assert.Equal(expected, Describe(setup.Tracer));
            Assert.NotEqual(expected, Describe(clone.Tracer));
        }

        /// <summary>
        /// Wraps a plain number as the qualified value the setting interfaces take.
        /// </summary>
        internal static IQualifiedDouble Q(double value) { return new FullScaleQualifiedDouble(value); }

        /// <summary>
        /// Every part away from its default: a primary V pulse sweep on SMU1, a secondary V
        /// staircase on SMU2, a constant I bias on SMU3 and a constant V pulse bias on SMU4.
        /// </summary>
        internal static void Configure(IvTracer tracer)
        {
            ITracer<double, double> t = tracer;
            // The units come from a separate SimulatedMainframe's map, not from the tracer's own
            // mainframe.
            SmuDescriptorSet units = new SimulatedMainframe().Configuration.Map.GetSmuDescriptors();
            tracer.Channels[0].Assignment.Mode = SmuOutputMode.VPulse;
            // The Channels indices used below rely on the channels keeping the order in which they
            // were added: Channels[1] to [3] are Vg, Vb and Vp.
            tracer.Add(new SmuChannelAssignment(units[1], "Vg", "Ig", SmuOutputMode.V, SmuOutputFunction.Secondary));
            tracer.Add(new SmuChannelAssignment(units[2], "Vb", "Ib", SmuOutputMode.I, SmuOutputFunction.Constant));
            tracer.Add(new SmuChannelAssignment(units[3], "Vp", "Ip", SmuOutputMode.VPulse, SmuOutputFunction.Constant));
            // Each cast must match the setting the tracer made for that channel's function and
            // mode; a mismatch throws InvalidCastException.
            ISmuPrimarySweepChannelSetting primary = (ISmuPrimarySweepChannelSetting)tracer.Channels[0].Setting;
            primary.Compliance = Q(0.02);
            primary.Start = Q(-1);
            primary.Stop = Q(3);
            primary.PowerCompliance = Q(0.05);
            ISmuSecondarySweepChannelSetting secondary = (ISmuSecondarySweepChannelSetting)tracer.Channels[1].Setting;
            secondary.Compliance = Q(0.01);
            secondary.Start = Q(0.5);
            secondary.Stop = Q(1.5);
            ISmuBiasChannelSetting ibias = (ISmuBiasChannelSetting)tracer.Channels[2].Setting;
            ibias.Source = Q(2e-3);
            ibias.Compliance = Q(5);
            ISmuBiasChannelSetting vbias = (ISmuBiasChannelSetting)tracer.Channels[3].Setting;
            vbias.Source = Q(4);
            vbias.Compliance = Q(0.03);
            tracer.PrimarySweep.Mode = SweepMode.LinearDouble;
            tracer.PrimarySweep.NumberOfSteps = 21;
            tracer.PrimarySweep.InterlacingEnabled = true;
            tracer.PrimarySweep.Polarity = true;
            tracer.PrimarySweep.HoldTime = Q(0.05);
            tracer.SecondarySweep.NumberOfSteps = 3;
            tracer.SecondarySweep.HoldTime = Q(0.2);
            tracer.PulseCommon.PulsePeriod = Q(20e-3);
            tracer.PulseCommon.ApertureTime = Q(0.2e-3);
            tracer.PulseCommon.ApertureDelay = Q(0.1e-3);
            tracer.StepCommon.StepTime = Q(10e-3);
            tracer.StepCommon.ApertureTime = Q(1e-3);
            // Only the two pulse channels, SMU1 and SMU4, get pulse settings. k gives them
            // different bases and delays (0 and 0.5 ms, 0.3 and 0.8 ms), so a swap between them
            // would show in Describe.
            foreach (int k in new[] { 0, 3 })
            {
                ISmuPulseChannelSetting pulse = tracer.GetPulse(tracer.Channels[k].Assignment);
                pulse.PulseBase = Q(k * 0.1);
                pulse.Duration = Q(2e-3);
                pulse.PulseDelay = Q(0.5e-3 + k * 0.1e-3);
            }
            t.ScopeSetting.Datum = new Sample<IDescriptor, IDescriptor>(new Descriptor("Vg"), new Descriptor("Ip"));
            t.ScopeSetting.Scale = new Sample<ScopeScale, ScopeScale>(ScopeScale.Linear, ScopeScale.Log);
            t.ScopeSetting.Range = new Range<double, double>(new Sample<double, double>(-2, 1e-6), new Sample<double, double>(2, 1e-2));
            ((ScopeSetting<double, double>)t.ScopeSetting).AutoRanging = false;
            // Slot 1 gets Gm = Ip / Vg in siemens, enabled.
            t.Arithmetics[1] = new ArithmeticBinomialOperation("Gm") { Unit = PhysicalUnit.Parse("S"), Arithmetic = ArithmeticBinomialOperation.Arithmetics.divide, Lhs = "Ip", Rhs = "Vg", Enabled = true };
            tracer.AcquireAllData = false;
        }

        /// <summary>
        /// Every setting Configure makes, read back through the tracer, one line a part.
        /// </summary>
        internal static string Describe(IvTracer tracer)
        {
            ITracer<double, double> t = tracer;
            StringBuilder text = new StringBuilder();
            // A qualified value prints only its number, in G6 with invariant culture, so Q(0.0008)
            // reads 0.0008. Anything else goes through Convert.ToString, which gives enum and bool
            // names such as False.
            Action<string, object[]> line = (name, values) => text.AppendLine(name + ": " + string.Join(" ", values.Select(v => v is IQualifiedDouble q ? q.Value.ToString("G6", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture))));
            foreach (SmuChannelSetting c in tracer.Channels)
            {
                SmuChannelAssignment a = c.Assignment;
                line("channel", new object[] { a.Unit.Name, a.VName, a.IName, a.Mode, a.Function, c.Setting.GetType().Name });
                // Each check below that matches the setting adds its own line.
                if (c.Setting is ISmuPrimarySweepChannelSetting p) line("primary", new object[] { p.Start, p.Stop, p.Compliance, p.PowerCompliance });
                if (c.Setting is ISmuSecondarySweepChannelSetting s) line("secondary", new object[] { s.Start, s.Stop, s.Compliance });
                if (c.Setting is ISmuBiasChannelSetting b) line("bias", new object[] { b.Source, b.Compliance });
                // The pulse line appears only when GetPulse gives an ISmuPulseChannelSetting; null
                // fails the is test.
                if (tracer.GetPulse(a) is ISmuPulseChannelSetting u) line("pulse", new object[] { u.PulseDelay, u.Duration, u.PulseBase });
            }
            SmuPrimarySweepSetting ps = tracer.PrimarySweep;
            line("sweep", new object[] { ps.Mode.GetType().Name, ps.NumberOfSteps, ps.InterlacingEnabled, ps.Polarity, ps.HoldTime, tracer.SecondarySweep.NumberOfSteps, tracer.SecondarySweep.HoldTime });
            line("common", new object[] { tracer.StepCommon.StepTime, tracer.StepCommon.ApertureTime, tracer.PulseCommon.PulsePeriod, tracer.PulseCommon.ApertureTime, tracer.PulseCommon.ApertureDelay, tracer.AcquireAllData });
            IScopeSetting<double, double> o = t.ScopeSetting;
            line("scope", new object[] { o.Datum.X.Name, o.Datum.Y.Name, o.Scale.X, o.Scale.Y, o.Range, ((ScopeSetting<double, double>)o).AutoRanging });
            // Every arithmetic slot is listed, enabled or not, so a change to any slot shows.
            for (int i = 0; i < t.Arithmetics.Count; i++) line("op", new object[] { t.Arithmetics[i].ID, t.Arithmetics[i].Unit, t.Arithmetics[i].Arithmetic, t.Arithmetics[i].Lhs, t.Arithmetics[i].Rhs, t.Arithmetics[i].Enabled });
            return text.ToString();
        }

        internal static byte[] Save(Envelope envelope)
        {
            // ToArray gives every byte written, whatever the stream's position after Save.
            MemoryStream stream = new MemoryStream();
            envelope.Save(stream);
            return stream.ToArray();
        }
    }
}
