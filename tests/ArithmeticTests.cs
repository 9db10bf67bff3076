/*
 * Exercises the arithmetic columns of a tracer setup through ArithmeticOperationSetting, each test
 * on a setting built over a SimulatedMainframe. The first test follows a computed column from
 * request to values: Collect swaps enabled computed names for the data they need, Compose turns
 * the enabled operations into operators over operands, and ArithmeticBinomial.Operate fills one
 * row a call while a shared indexer steps through the rows. The other two cover when IdChanged is
 * raised and the sampler buffers ResetSamplers sets up, a grid of slots that snaps written x
 * values to the nearest slot and interpolates between them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.AgB1500A.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Functions;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;
using Xunit;
using Ops = Agilent.B1500.Test.Methods.TracerTest.ServiceInterface.ArithmeticBinomialOperation.Arithmetics;

namespace Agilent.B1500.Test.Methods.TracerTest.Tests
{
    public class ArithmeticTests
    {
        // One column of measured rows, as the tracer hands them to the operands.
        private sealed class Column : ArithmeticVariableSequence<int>.IAccessor
        {
            /// <summary>
            /// Shared with the test, so values the operators write land in the caller's array and
            /// can be checked afterwards.
            /// </summary>
            private readonly double[][] rows;
            private readonly int column;

            public Column(double[][] rows, int column) { this.rows = rows; this.column = column; }

            public IQualifiedDouble this[int index]
            {
                // Reading wraps the stored double; writing keeps only the Value of what is
                // written, so any qualifier it carries is dropped.
                get { return new FullScaleQualifiedDouble(this.rows[index][this.column]); }
                set { this.rows[index][this.column] = value.Value; }
            }
        }

        /// <summary>
        /// Operations are enabled unless the caller says otherwise, so a test names only the
        /// disabled ones.
        /// </summary>
        private static ArithmeticBinomialOperation Op(string id, Ops arithmetic, string lhs, string rhs, bool enabled = true)
        {
            return new ArithmeticBinomialOperation(id) { Arithmetic = arithmetic, Lhs = lhs, Rhs = rhs, Enabled = enabled };
        }

        [Fact]
        public void ComputedColumnsAreRequestedAsTheirOperandsAndFilledRowByRow()
        {
            ArithmeticOperationSetting setting = new ArithmeticOperationSetting(new SimulatedMainframe());
            IArithmeticOperationSetting ops = setting;
            ops[0] = Op("OP1", Ops.divide, "V1", "I1");
            ops[1] = Op("OP2", Ops.subtract, "OP1", "V1");
            ops[2] = Op("OP3", Ops.multiply, "I1", "1k");
            ops[3] = Op("OP4", Ops.add, "V1", "1m");
            ops[4] = Op("OP5", Ops.add, "V1", "x");
            ops[5] = Op("OP6", Ops.add, "V2", "I2", false);

            // OP2 needs OP1, which is computed in turn; a disabled column stays a data name.
            StringCollection data = new StringCollection { "OP2", "OP6" };
            List<NanDataGenerator> generators = new List<NanDataGenerator>();
            // Collect rewrites the request in place: the enabled OP2 goes, and with it OP1, which
            // it depends on. Their operands V1 and I1 are added once each, and there is one
            // generator for each computed column. OP6 is kept as it is.
            setting.Collect(data, generators);
            Assert.Equal(new[] { "OP6", "V1", "I1" }, data.Cast<string>());
            Assert.Equal(new[] { "OP1", "OP2" }, generators.Select(g => g.Datum.Name));

            string[] names = { "V1", "I1", "OP1", "OP2", "OP3", "OP4", "OP5" };
            // Each row holds V1, I1 and then OP1 to OP5, left at 0 or NaN for the operators to
            // overwrite; OP5's NaN shows that column is never written.
            double[][] rows = { new[] { 1, 1e-3, 0, 0, 0, 0, double.NaN }, new[] { 3, 4e-3, 0, 0, 0, 0, double.NaN } };
            ArithmeticVariableIndexer<int> row = new ArithmeticVariableIndexer<int>(0);
            // Every operand reads column k of whatever row the shared indexer points at, so moving
            // row.Index moves all of them at once.
            List<KeyValuePair<string, IArithmeticOperand>> operands = names.Select((n, k) => new KeyValuePair<string, IArithmeticOperand>(n, new ArithmeticVariableSequence<int>(row, new Column(rows, k)))).ToList();
            List<IList<IArithmeticOperator>> operators = new List<IList<IArithmeticOperator>>();
            setting.Compose(operands, operators);
            Assert.Equal(4, operators.Count); // OP5's "x" is no number, OP6 is disabled

            for (row.Index = 0; row.Index < 3; row.Index++) ArithmeticBinomial.Operate(operators); // row 2 is past the data
            // Row 0: OP1 = 1 / 1e-3 = 1000, OP2 = OP1 - V1 = 999 (so OP1 is written before OP2
            // reads it), OP3 = 1e-3 * 1k = 1, OP4 = 1 + 1m = 1.001. Row 1 gives 750, 747, 4 and
            // 3.001. Rounding to nine places absorbs floating-point error in sums such as 1.001.
            Assert.Equal(new[] { 1, 1e-3, 1000, 999, 1, 1.001, double.NaN, 3, 4e-3, 750, 747, 4, 3.001, double.NaN }, rows.SelectMany(r => r).Select(x => Math.Round(x, 9)));
        }

        [Fact]
        public void IdChangedIsRaisedOnlyWhenTheVisibleIdsCanChange()
        {
            ArithmeticOperationSetting setting = new ArithmeticOperationSetting(new SimulatedMainframe());
            IArithmeticOperationSetting ops = setting;
            int raised = 0;
            setting.IdChanged += delegate { raised++; };

            ops[0] = Op("OP1", Ops.add, "V1", "I1", false); // same ID, still disabled
            Assert.Equal(0, raised);
            ops[0] = Op("OP1", Ops.add, "V1", "I1");        // enabled
            ops[0] = Op("OP1", Ops.divide, "V2", "I2");     // same ID and state: no event
            Assert.Equal(1, raised);
            ops[0] = Op("R", Ops.divide, "V2", "I2", false); // renamed, the old one was enabled
            ops[1] = Op("S", Ops.add, "V1", "I1", false);    // renamed, both disabled: no event
            Assert.Equal(2, raised);
            ArithmeticBinomialOperation op = Op("T", Ops.add, "V1", "I1");
            ops[1] = op;
            Assert.Equal(3, raised);

            op.Lhs = "X"; // the slot keeps a copy
            Assert.Equal("V1", setting[1].Lhs);

            // A new expression drops the samples of the old one.
            setting.ResetSamplers(0, 10e-6);
            // Right after ResetSamplers the first sampler holds six samples.
            Assert.Equal(6, setting.GetSamplers()[0].Value.GetTrace().Samples.Length);
            // Same ID and enabled state as before, so only the expression changes here.
            ops[1] = Op("T", Ops.multiply, "V1", "I1");
            Assert.Empty(setting.GetSamplers()[0].Value.GetTrace().Samples);
        }

        [Fact]
        public void TheSamplerGridTakesValuesAtItsNearestSlotAndInterpolates()
        {
            ArithmeticOperationSetting setting = new ArithmeticOperationSetting(new SimulatedMainframe());
            ((IArithmeticOperationSetting)setting)[2] = Op("OP3", Ops.add, "V1", "I1");
            // Only slot 2 is enabled, so one pair comes back; with start 10 µs and a second
            // argument of 10 µs the test expects six slots 2 µs apart, from 10 to 20 µs.
            IList<KeyValuePair<ArithmeticBinomialOperation, ArithmeticSamplerBuffer>> pairs = setting.ResetSamplers(10e-6, 10e-6);
            Assert.Equal("OP3", pairs.Single().Key.ID);

            // Writing through the grid's accessor snaps x to the nearest slot: 12.9 µs is 0.9 from
            // 12 and 1.1 from 14, and 13.1 µs is the reverse. x outside 10 to 20 µs is dropped.
            ArithmeticVariableSequence<double>.IAccessor grid = pairs[0].Value;
            grid[12.9e-6] = new FullScaleQualifiedDouble(1.0); // slot 12 us
            grid[13.1e-6] = new FullScaleQualifiedDouble(3.0); // slot 14 us
            grid[6e-6] = new FullScaleQualifiedDouble(9.0);    // before the grid
            grid[22e-6] = new FullScaleQualifiedDouble(9.0);   // past its end

            IArithmeticSamplerBuffer<double, double> buffer = setting.GetSamplers()[0].Value;
            Sample<double, double>[] samples = buffer.GetTrace().Samples;
            Assert.Equal(new[] { 10, 12, 14, 16, 18, 20 }, samples.Select(s => (int)Math.Round(s.X * 1e6)));
            // Slots never written stay NaN.
            Assert.Equal(new[] { double.NaN, 1.0, 3.0, double.NaN, double.NaN, double.NaN }, samples.Select(s => s.Y));
            // Between slots the value is interpolated: halfway from 1.0 at 12 µs to 3.0 at 14 µs
            // gives 2.0. Past the grid the value is NaN.
            Assert.Equal(2.0, buffer.QualifyAt(13e-6).Value, 9);
            Assert.Equal(3.0, grid[14e-6].Value, 9);
            Assert.True(double.IsNaN(buffer.QualifyAt(30e-6).Value));

            // Reset empties the trace entirely rather than refilling NaN slots, and reads then
            // give NaN.
            pairs[0].Value.Reset();
            Assert.Empty(buffer.GetTrace().Samples);
            Assert.True(double.IsNaN(buffer.QualifyAt(12e-6).Value));
        }
    }
}
