/*
 * Tests that the parsers and textizers for descriptor names, physical units, qualified double
 * values and sweep modes turn text into values and back without loss. The sweep-mode case also
 * checks the two-way map between modes and descriptors.
 */
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Intrinsics;
using Xunit;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class ParserTextizerTests
    {
        [Fact]
        public void DescriptorNamesRoundTrip()
        {
            IDescriptor descriptor = new DescriptorNameParser().Parse("I1");
            Assert.Equal("I1", new DescriptorNameTextizer().Textize(descriptor));
            Assert.Equal(new Descriptor("I1"), descriptor);
            // Textizing null throws NullReferenceException rather than an argument exception.
            Assert.Throws<NullReferenceException>(() => new DescriptorNameTextizer().Textize(null));
        }

        [Fact]
        public void PhysicalUnitsRoundTrip()
        {
            Assert.Equal("V/A", new PhysicalUnitTextizer().Textize(new PhysicalUnitParser().Parse("V/A")));
            // Empty text parses to PhysicalUnit.None; text with a space is a FormatException.
            Assert.Equal(PhysicalUnit.None, new PhysicalUnitParser().Parse(""));
            Assert.Throws<FormatException>(() => new PhysicalUnitParser().Parse("V A"));
        }

        [Fact]
        public void QualifiedDoubleValuesRoundTripWithoutTheirResolution()
        {
            // The value carries a resolution of 1e-3, which the textizer applies: 0.1234 is
            // written as 0.123, and parsing gives back only 0.123.
            IQualifiedDouble value = new QualifiedDouble(0.1234, int.MaxValue, 1e-3, new ValidValidityQualifier());
            string text = new QualifiedDoubleValueTextizer().Textize(value);
            Assert.Equal("0.123", text);
            Assert.Equal(0.123, new QualifiedDoubleValueParser().Parse(text).Value);
            // Text with a unit attached is rejected.
            Assert.Throws<FormatException>(() => new QualifiedDoubleValueParser().Parse("1 V"));
        }

        [Fact]
        public void SweepModesRoundTripAsTheirCommandCode()
        {
            foreach (SweepMode mode in new[] { SweepMode.LinearSingle, SweepMode.LogSingle, SweepMode.LinearDouble, SweepMode.LogDouble })
            {
                // Parse returns the very same mode instance, not just an equal one.
                Assert.Same(mode, new SweepModeParser().Parse(new SweepModeTextizer().Textize(mode)));
            }
            // Each mode is written as its command code; LogDouble is 4, and 5 is out of range.
            Assert.Equal("4", new SweepModeTextizer().Textize(SweepMode.LogDouble));
            Assert.Throws<ArgumentOutOfRangeException>(() => new SweepModeParser().Parse("5"));
            SweepModeDescriptorMap map = new SweepModeDescriptorMap();
            // Mapping a mode to its descriptor and back gives the same instance; an unknown
            // descriptor throws ArgumentException.
            Assert.Same(SweepMode.LogSingle, map.Map(map.Map(SweepMode.LogSingle)));
            Assert.Throws<ArgumentException>(() => map.Map(new Descriptor("LOG-TRI")));
        }
    }
}
